using System.ComponentModel.DataAnnotations;
using GalmeRo.Common.Models.Interfaces;
using GalmeRo.EventHandling.Abstractions.Enums;

namespace GalmeRo.EventHandling.Core.Data.Models;

/// <summary>
/// One published event: a custom event (CustomEventTypeId) or an internal message
/// (InternalEventMessageName), with the logs of the handlers run for it.
/// </summary>
public class EventLog : IEntity
{
    [Key]
    public long Id { get; set; }

    public long? CustomEventTypeId { get; set; }
    public CustomEventType? CustomEventType { get; set; }

    public string? InternalEventMessageName { get; set; }

    public string EventData { get; set; }

    public string? Metadata { get; set; }

    public EventStatus Status { get; set; }

    public DateTime CreatedOn { get; set; }

    public DateTime? ProcessedDate { get; set; }

    public string? Error { get; set; }

    public long? RelatedEntityId { get; set; }

    public string? RelatedEntityType { get; set; }

    public List<EventHandlerLog> HandlerLogs { get; set; }
}
