using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Abstractions.Models.Work;

/// <summary>
///     Результат запуска работы
/// </summary>
/// <param name="WorkItemStartStatus">Статус запуска</param>
/// <param name="WorkItemId">Идентификатор запущенного элемента работы</param>
public record HandleWorkStartResult(WorkItemStartStatus WorkItemStartStatus, long? WorkItemId = null);
