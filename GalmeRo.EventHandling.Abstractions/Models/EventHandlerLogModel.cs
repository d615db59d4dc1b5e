/*
 * Records for one handler run triggered by a logged event: which subscription and handler type
 * ran, its status and retry count, start and completion times, and the result or error text. The
 * Edit variant adds the row Id.
 */
using GalmeRo.EventHandling.Abstractions.Enums;

namespace GalmeRo.EventHandling.Abstractions.Models;

public record EventHandlerLogModel
{
    public long EventLogId { get; set; }
    public long EventSubscriptionId { get; set; }
    public string EventSubscriptionName { get; set; } = string.Empty;
    public EventHandlerTypes HandlerType { get; set; }
    public HandlerExecutionStatus Status { get; set; }
    public int RetryCount { get; set; }

    public DateTime StartedDate { get; set; }
    public DateTime? CompletedDate { get; set; }

    public string? Result { get; set; }
    public string? Error { get; set; }
    public TimeSpan? ExecutionTime { get; set; }
}
public record EventHandlerLogModelNew : EventHandlerLogModel;
public record EventHandlerLogModelEdit : EventHandlerLogModel
{
    public long Id { get; set; }
}
