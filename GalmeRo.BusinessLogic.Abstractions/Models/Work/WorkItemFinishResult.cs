using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Abstractions.Models.Work;

/// <summary>
///     Результат завершения элемента работы
/// </summary>
public class WorkItemFinishResult
{
    /// <summary>
    /// Элемент работы
    /// </summary>
    public Common.Models.Entities.WorkItem WorkItem { get; set; }

    /// <summary>
    /// Признак повторения работы
    /// </summary>
    public bool WillBeRepeated { get; set; }

    /// <summary>
    /// Признак успешного завершения
    /// </summary>
    public bool IsSuccess { get; set; }

    /// <summary>
    /// Признак необходимости остановки агента
    /// </summary>
    public bool AgentShouldBeStopped =>
        WorkItem.WorkDefinition.CreateSession 
        && WorkItem.AgentId.HasValue 
        && WorkItem.WorkStatus != WorkStatus.Succeed;
}
