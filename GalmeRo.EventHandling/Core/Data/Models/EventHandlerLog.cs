/*
 * Records one run of one subscription's handler for one event as a row of the master database,
 * with status, retry count, timing and the result or error text.
 */
using System.ComponentModel.DataAnnotations;
using GalmeRo.Common.Models.Interfaces;
using GalmeRo.EventHandling.Abstractions.Enums;

namespace GalmeRo.EventHandling.Core.Data.Models;

/// <summary>
/// One run of one subscription's handler for one event log.
/// </summary>
public class EventHandlerLog : IEntity
{
    [Key]
    public long Id { get; set; }

    /// <summary>
    /// Both foreign keys are non-nullable longs, so each row belongs to exactly one event log and
    /// one subscription.
    /// </summary>
    public long EventLogId { get; set; }
    public EventLog EventLog { get; set; }

    public long EventSubscriptionId { get; set; }
    public EventSubscription EventSubscription { get; set; }

    public HandlerExecutionStatus Status { get; set; }

    public int RetryCount { get; set; }

    public DateTime StartedDate { get; set; }

    public DateTime? CompletedDate { get; set; }

    public string? Result { get; set; }

    public string? Error { get; set; }

    public TimeSpan? ExecutionTime { get; set; }
}
