using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Abstractions.Models.Agent;

/// <summary>
///     Результат выбора робота для запуска: модель робота и отметка о режиме запуска.
/// </summary>
/// <param name="Agent">Модель робота.</param>
/// <param name="StartStatus">
///     Отметка, в каком режиме запускать робота.
/// </param>
public sealed record ExecutingAgentModel(
    global::GalmeRo.Common.Models.Entities.Agent Agent,
    WorkItemStartStatus StartStatus = WorkItemStartStatus.Undefined);
