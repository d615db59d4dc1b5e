/*
 * Wraps another workflow runner and records each run's history around it through the chronicler.
 * RunAsync logs a start before delegating. It then logs an end when the run completes or is
 * cancelled. For any other exception it logs an error and throws a WorkflowExecutionException that
 * wraps it. Resuming logs no start; it logs an end or an error against the resumed instance id and
 * rethrows the original exception unchanged. Cancelling running instances passes straight through.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using GalmeRo.Workflows.Core.Constants;
using GalmeRo.Workflows.Core.Exceptions;
using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Core.Workflows;
using GalmeRo.Workflows.Core.Models.State;
using GalmeRo.Workflows.Core.Models.History;

namespace GalmeRo.Workflows.Services;

///<inheritdoc cref="IMasterWorkflowRunner"/>
[UsedImplicitly]
internal sealed class WorkflowHistoryDecorator : IMasterWorkflowRunner
{
    private readonly IMasterWorkflowRunner _decorated;
    private readonly IWorkflowChronicler _chronicler;

    public WorkflowHistoryDecorator(IMasterWorkflowRunner decorated, IWorkflowChronicler chronicler)
    {
        _decorated = decorated;
        _chronicler = chronicler;
    }

    public async Task<WorkflowStatuses> RunAsync(MasterWorkflow workflow, WorkflowStartTypes startType,
        CancellationToken cancellationToken)
    {
        // The start is logged before the inner run, so the history row exists when the end or
        // error calls look it up by instance id.
        await _chronicler.LogWorkflowStartAsync(new WorkflowHistoryModelStart
        {
            SchemaId = workflow.SchemaId,
            InstanceId = workflow.InstanceId,
            StartType = startType
        });

        WorkflowStatuses status;
        try
        {
            status = await _decorated.RunAsync(workflow, startType, cancellationToken);

            // The token is checked after the inner runner returns normally. If cancellation was
            // requested, the returned status is discarded and the run is recorded and reported as
            // Canceled.
            if (cancellationToken.IsCancellationRequested)
            {
                await _chronicler.LogWorkflowEndAsync(workflow.InstanceId, WorkflowStatuses.Canceled, null);
                return WorkflowStatuses.Canceled;
            }

            // Statuses outside COMPLETITION_STATUSES are returned without an end entry, so the
            // history row stays open for a later resume to close.
            if (Core.Constants.Workflows.COMPLETITION_STATUSES.Contains(status))
            {
                await _chronicler.LogWorkflowEndAsync(workflow.InstanceId, status, null);
            }
        }
        catch (TaskCanceledException)
        {
            // A TaskCanceledException is recorded as a Canceled end and swallowed rather than
            // rethrown. Its catch comes before the general one, so cancellation is not logged as
            // an error.
            await _chronicler.LogWorkflowEndAsync(workflow.InstanceId, WorkflowStatuses.Canceled, null);
            return WorkflowStatuses.Canceled;
        }
        catch (Exception ex)
        {
            // ToString stores the full exception text, including the stack trace, in the history.
            // The original exception becomes the inner exception of the new one.
            await _chronicler.LogWorkflowErrorAsync(workflow.InstanceId, ex.ToString());
            throw new WorkflowExecutionException(workflow.SchemaId, workflow.InstanceId, ex);
        }

        return status;
    }

    public async Task<WorkflowStatuses> TryResumeWokflowAsync(WorkflowResumeModel model, MasterWorkflow workflow,
        CancellationToken cancellationToken)
    {
        WorkflowStatuses status;
        try
        {
            // A token that is already cancelled returns Canceled before delegating, and nothing is
            // logged.
            if (cancellationToken.IsCancellationRequested)
            {
                return WorkflowStatuses.Canceled;
            }

            status = await _decorated.TryResumeWokflowAsync(model, workflow, cancellationToken);

            if (Core.Constants.Workflows.COMPLETITION_STATUSES.Contains(status))
            {
                await _chronicler.LogWorkflowEndAsync(model.WorkflowInstanceId, status, null);
            }
        }
        catch (Exception ex)
        {
            // Every exception here is logged as an error and rethrown as is, including
            // cancellations, unlike RunAsync.
            await _chronicler.LogWorkflowErrorAsync(model.WorkflowInstanceId, ex.ToString());
            throw;
        }

        return status;
    }

    ///<inheritdoc/>
    public async Task CancelRunningWorkflowInstancesAsync(CancellationToken cancellationToken)
    {
        await _decorated.CancelRunningWorkflowInstancesAsync(cancellationToken);
    }
}
