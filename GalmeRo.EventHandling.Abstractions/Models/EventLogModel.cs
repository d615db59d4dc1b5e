/*
 * Holds one logged event: its type, payload, status, timestamps, error, related entity and
 * per-handler logs.
 */
namespace GalmeRo.EventHandling.Abstractions.Models;

using GalmeRo.EventHandling.Abstractions.Enums;

public record EventLogModel
{
    public long? CustomEventTypeId { get; set; }
    public string? CustomEventTypeName { get; set; }
    public string? InternalEventMessageName { get; set; }
    public string EventData { get; set; } = string.Empty;
    public string? Metadata { get; set; }
    public EventStatus Status { get; set; }
    public DateTime CreatedOn { get; set; }
    public DateTime? ProcessedDate { get; set; }
    public string? Error { get; set; }
    public long? RelatedEntityId { get; set; }
    public string? RelatedEntityType { get; set; }
    /// <summary>
    /// Starts empty, not null; record equality compares this list by reference, not by its entries.
    /// </summary>
    public List<EventHandlerLogModel> HandlerLogs { get; set; } = [];
}
