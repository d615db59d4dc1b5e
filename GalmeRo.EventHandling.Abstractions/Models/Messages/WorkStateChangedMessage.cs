/*
 * Immutable record for a work item's status change; it fulfils IInternalEventMessage from its own
 * fields, and optional members default to null or false.
 */
using System;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.EventHandling.Abstractions.Models.Messages;

public record WorkStateChangedMessage(
    long WorkDefinitionId,
    long WorkItemId,
    WorkStatus Status,
    Guid? ActivityId = null,
    string? Result = null,
    bool WillBeRepeated = false,
    long? RepeatWorkItemId = null) : IInternalEventMessage
{
    /// <summary>
    /// Keyed by the definition, not the item: WorkDefinitionId 42 gives "42".
    /// </summary>
    public string EntityId => WorkDefinitionId.ToString();

    /// <summary>
    /// Exposes the WorkStatus member as its integer value.
    /// </summary>
    public int? StatusAsNumber => (int)Status;
}
