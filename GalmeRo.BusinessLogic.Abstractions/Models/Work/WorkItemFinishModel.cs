using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Abstractions.Models.Work;

/// <summary>
///     Модель для завершения элемента работы
/// </summary>
/// <param name="WorkItemId">Идентификатор элемента работы</param>
/// <param name="FinalWorkStatus">Конечный статус элемента работы</param>
/// <param name="Message">Сообщение о результатах выполнения</param>
/// <param name="Comment">Комментарий о результатах выполнения</param>
public record WorkItemFinishModel(
    long WorkItemId,
    WorkStatus FinalWorkStatus,
    string? Message = null,
    string? Comment = null);
