using GalmeRo.Workflows.Contracts.Models;
using System.Collections.Immutable;

namespace GalmeRo.Workflows.Core.Constants;

/// <summary>
/// Status groups used to decide whether a run is over and whether it may start again.
/// </summary>
public static class Workflows
{
    /// <summary>
    /// Статусы, при достижении которых процесс считается завершенным.
    /// </summary>
    public static ImmutableArray<WorkflowStatuses> COMPLETITION_STATUSES = [WorkflowStatuses.Succeed, WorkflowStatuses.Failed, WorkflowStatuses.Canceled];

    /// <summary>
    /// Статусы, в которых процесс доступен для запуска.
    /// </summary>
    public static ImmutableArray<WorkflowStatuses> AWAILABLE_FOR_START_STATUSES = [WorkflowStatuses.Undefined, WorkflowStatuses.TimedOut, WorkflowStatuses.Failed, WorkflowStatuses.Canceled, WorkflowStatuses.Succeed];
}
