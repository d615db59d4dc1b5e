/*
 * Init-only record flattening a task queue item with its task, agent and history references;
 * nullable ids allow absent links, while TaskQueueId, status and EntryTime are always present.
 */
using System;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Abstractions.Models;

public record TaskQueueItemModelApiProjection
{
    public int? TaskQueueItemId { get; init; }
    public int? TaskId { get; init; }
    public string TaskName { get; init; }
    public TaskQueueItemStatus TaskQueueItemStatus { get; init; }
    public DateTime EntryTime { get; init; }
    public DateTime? LastStartTime { get; init; }
    public int? AgentId { get; init; }
    public string AgentName { get; init; }
    public int? TaskHistoryId { get; init; }
    public int TaskQueueId { get; init; }
}
