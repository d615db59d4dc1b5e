/*
 * Runs and resumes master workflows on the Elsa engine and maps Elsa's state onto
 * WorkflowStatuses. RunAsync translates a MasterWorkflow into an Elsa Workflow, runs it, and
 * stores the state through ElsaWorkflowStateManager when the run stops while still Running, for
 * example waiting on a bookmark. TryResumeWokflowAsync restores that stored state by bookmark,
 * runs it again, and then either stores it again or deletes it once it is no longer Running.
 * CancelRunningWorkflowInstancesAsync marks every stored Running instance as finished and
 * cancelled. The run and resume paths return a status instead of throwing for failures after
 * translation.
 */
using System.Text.Json;
using Elsa.Common;
using Elsa.Workflows;
using Elsa.Workflows.Activities;
using Elsa.Workflows.Management;
using Elsa.Workflows.Management.Filters;
using Microsoft.Extensions.Logging;
using GalmeRo.BusinessLogic.Abstractions.Cache;
using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Core.Models.State;
using GalmeRo.Workflows.Core.Workflows;

namespace GalmeRo.Workflows.Elsa;

internal sealed class ElsaWorkflowRunner : IMasterWorkflowRunner
{
    private readonly IWorkflowTranslator<Workflow> _workflowTranslator;
    private readonly IWorkflowRunner _workflowRunner;
    private readonly ElsaWorkflowStateManager _workflowStateManager;
    private readonly IMasterUserCacheService _masterUserCacheService;
    private readonly IWorkflowInstanceStore _workflowInstanceStore;
    private readonly ISystemClock _systemClock;
    private readonly ILogger<ElsaWorkflowRunner> _logger;

    public ElsaWorkflowRunner(
        IWorkflowTranslator<Workflow> workflowTranslator,
        IWorkflowRunner workflowRunner,
        ElsaWorkflowStateManager workflowStateManager,
        IMasterUserCacheService masterUserCacheService,
        IWorkflowInstanceStore workflowInstanceStore,
        ISystemClock systemClock,
        ILogger<ElsaWorkflowRunner> logger)
    {
        _workflowTranslator = workflowTranslator;
        _workflowRunner = workflowRunner;
        _workflowStateManager = workflowStateManager;
        _masterUserCacheService = masterUserCacheService;
        _workflowInstanceStore = workflowInstanceStore;
        _systemClock = systemClock;
        _logger = logger;
    }

    /// <summary>
    /// Translation happens before the try block, so a translation failure reaches the caller as an
    /// exception and skips the cache cleanup in finally.
    /// </summary>
    public async Task<WorkflowStatuses> RunAsync(
        MasterWorkflow workflow,
        WorkflowStartTypes startType,
        CancellationToken cancellationToken)
    {
        var wrapper = _workflowTranslator.Translate(workflow);

        try
        {
            // A token already cancelled returns Canceled without starting the engine, yet still
            // passes through finally.
            if (cancellationToken.IsCancellationRequested)
                return WorkflowStatuses.Canceled;

            var workflowResult = await _workflowRunner
                .RunAsync(wrapper, null, cancellationToken)
                .ConfigureAwait(false);

            // Only runs that are still Running are stored, because only they can be resumed later;
            // finished runs leave nothing behind here.
            if (workflowResult.WorkflowState.Status == WorkflowStatus.Running)
            {
                await _workflowStateManager.SaveWorkflowStateAsync(workflowResult, cancellationToken);
            }

            return MapStatus(workflowResult.WorkflowState);
        }
        catch (TaskCanceledException)
        {
            return WorkflowStatuses.Canceled;
        }
        catch (Exception)
        {
            return WorkflowStatuses.Failed;
        }
        finally
        {
            // Runs on every exit path once translation has succeeded, including the early
            // cancellation return above, so the cached cancellation token for this schema is
            // released.
            _masterUserCacheService.RemoveWorkflowCancellationToken(workflow.SchemaId);
        }
    }

    /// <summary>
    /// Pairs with RunAsync: it resumes only state that an earlier run stored through
    /// SaveWorkflowStateAsync.
    /// </summary>
    public async Task<WorkflowStatuses> TryResumeWokflowAsync(
        WorkflowResumeModel model,
        MasterWorkflow workflow,
        CancellationToken cancellationToken)
    {
        try
        {
            var workflowContext = await _workflowStateManager.RestoreWorkflowContextAsync(model, workflow, cancellationToken);

            // Null means no Running instance holds the bookmark, its graph was not found, or one
            // of the two roots is not a Flowchart.
            if (workflowContext == null)
                return WorkflowStatuses.Failed;

            if (cancellationToken.IsCancellationRequested)
                return WorkflowStatuses.Canceled;

            var workflowResult = await _workflowRunner.RunAsync(workflowContext);

            if (workflowResult.WorkflowState.Status == WorkflowStatus.Running)
            {
                await _workflowStateManager.SaveWorkflowStateAsync(workflowResult, cancellationToken);
            }

            else
            {
                // Any status other than Running deletes the stored instance together with every
                // definition sharing its DefinitionId, so the same bookmark cannot be resumed
                // again.
                await _workflowStateManager.RemoveWorkflowStateAsync(workflowResult, cancellationToken);
            }

            return MapStatus(workflowResult.WorkflowState);
        }
        catch (Exception e)
        {
            // Every failure, including exceptions thrown while restoring the context and
            // cancellation during the run, is logged and reported as Failed rather than Canceled.
            _logger.LogError(e, "An error occurred during restoring workflow state SchemaId: {WorkflowSchemaId}, InstanceIdL {WorkflowInstanceId}: {Message}",
                model.WorkflowSchemaId, model.WorkflowInstanceId, e.Message);
            return WorkflowStatuses.Failed;
        }
    }

    /// <summary>
    /// Loads all Running instances with one filter query, then cancels and persists them one at a
    /// time; an exception partway leaves the earlier ones already stored.
    /// </summary>
    public async Task CancelRunningWorkflowInstancesAsync(CancellationToken cancellationToken)
    {
        var runningWorkflows = await _workflowInstanceStore.FindManyAsync(new WorkflowInstanceFilter
        {
            WorkflowStatus = WorkflowStatus.Running,
        }, cancellationToken);

        foreach (var workflowInstance in runningWorkflows)
        {
            CancelWorkflowInstance(workflowInstance);

            await _workflowInstanceStore.UpdateAsync(workflowInstance, cancellationToken);

            await _workflowInstanceStore.SaveAsync(workflowInstance, cancellationToken);
        }
    }

    /// <summary>
    /// Uses one clock reading for both timestamps, so UpdatedAt and FinishedAt are always equal.
    /// </summary>
    private void CancelWorkflowInstance(global::Elsa.Workflows.Management.Entities.WorkflowInstance workflowInstance)
    {
        workflowInstance.Status = WorkflowStatus.Finished;
        workflowInstance.SubStatus = WorkflowSubStatus.Cancelled;
        workflowInstance.UpdatedAt = _systemClock.UtcNow;
        workflowInstance.FinishedAt = workflowInstance.UpdatedAt;
    }

    /// <summary>
    /// Incidents take priority over status: a Finished state with one incident maps to Failed, not
    /// Succeed.
    /// </summary>
    private static WorkflowStatuses MapStatus(global::Elsa.Workflows.State.WorkflowState workflowState)
    {
        if (workflowState.Incidents.Count > 0) return WorkflowStatuses.Failed;

        // Any other Elsa status, such as Suspended, throws here and becomes Failed in the callers'
        // catch blocks.
        return workflowState.Status switch
        {
            WorkflowStatus.Running => WorkflowStatuses.InProgress,
            WorkflowStatus.Finished => WorkflowStatuses.Succeed,
            _ => throw new NotImplementedException()
        };
    }
}
