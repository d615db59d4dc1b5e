/*
 * Turns activity state-change messages into workflow log entries. The constructor subscribes two
 * observers, one for top-level and one for child activity messages. Both pick the state marked
 * current and pass it to a single status switch, which writes a start, end or error entry through
 * the workflow logger. A blocked activity is logged as an end entry whose message is "Awaiting".
 */
using GalmeRo.EventHandling.Abstractions.Models.Messages;
using GalmeRo.EventHandling.Abstractions.Services.Internal;
using GalmeRo.Workflows.Activities;
using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Contracts.Models.Parameters;
using GalmeRo.Workflows.Core.Models.Logs;
using GalmeRo.Workflows.Core.Workflows;

namespace GalmeRo.Workflows.Services;

public sealed class ActivityLogger
{
    private readonly IWorkflowLogger _workflowLogger;

    /// <summary>
    /// Logging begins as soon as an instance is built, because the observers subscribe here; the
    /// observer objects are not stored in fields.
    /// </summary>
    public ActivityLogger(IWorkflowLogger workflowLogger, InternalEventObservable<ActivityStateChangedMessage> activityStateEventObservable, InternalEventObservable<ChildActivityStateChangedMessage> childActivityStateEventObservable)
    {
        _workflowLogger = workflowLogger;

        new InternalEventObserver<ActivityStateChangedMessage>(LogActivityStateAsync).Subscribe(activityStateEventObservable);
        new InternalEventObserver<ChildActivityStateChangedMessage>(LogChildActivityStateAsync).Subscribe(childActivityStateEventObservable);
    }

    private async Task LogActivityStateAsync(ActivityStateChangedMessage message)
    {
        // First throws InvalidOperationException if no state in the message is marked current; if
        // several are marked current, only the first is logged.
        var state = message.States.First(x => x.IsCurrent);
        await LogActivityStateAsync(state);
    }

    private async Task LogChildActivityStateAsync(ChildActivityStateChangedMessage message)
    {
        var state = message.States.First(x => x.IsCurrent);
        await LogActivityStateAsync(state);
    }

    private async Task LogActivityStateAsync(ActivityStateModel state)
    {
        // Any status other than Started, Succeed, Failed or Blocked throws NotSupportedException
        // rather than being skipped, and the exception surfaces in the observer callback.
        await (state.ActivityStatus switch
        {
            ActivityStatuses.Started => LogStartAsync(state),
            ActivityStatuses.Succeed => LogEndAsync(state),
            ActivityStatuses.Failed => LogErrorAsync(state),
            ActivityStatuses.Blocked => LogEndAsync(state with { Message = "Awaiting" }),
            _ => throw new NotSupportedException("Unexpected activity status")
        });
    }

    private async Task LogStartAsync(ActivityStateModel state)
    {
        await _workflowLogger.LogActivityStartAsync(new WorkflowLogModelStart
        {
            ActivityId = state.ActivityId,
            ActivityName = state.ActivityName,
            UniqueName = state.UniqueName,
            WorkflowSchemaId = state.WorkflowSchemaId,
            WorkflowInstanceId = state.WorkflowInstanceId,
            WorkflowName = state.WorkflowSchemaName,
            UserId = state.UserId,
            UserName = state.UserName,
            StartType = state.StartType,
            Payload = state.Parameters
        });
    }

    private async Task LogEndAsync(ActivityStateModel state)
    {
        // For RunWorkActivity and ParallelExecutionActivity, the end entry gets an empty result
        // list; every other activity logs its own Results.
        var hasOwnParameters =
            state.UniqueName == typeof(RunWorkActivity).FullName ||
            state.UniqueName == typeof(ParallelExecutionActivity).FullName;

        // UniqueName is compared with the namespace-qualified type name, so only an exact
        // full-name match sets the confirmation flag.
        var isConfirmationActivity = state.UniqueName == typeof(ConfirmationActivity).FullName;

        await _workflowLogger.LogActivityEndAsync(state.ActivityId, state.WorkflowInstanceId, hasOwnParameters ? new List<ActivityResult>() : state.Results, state.Message, isConfirmationActivity);
    }

    private async Task LogErrorAsync(ActivityStateModel state)
    {
        // A null message is logged as an empty string.
        await _workflowLogger.LogActivityErrorAsync(state.ActivityId, state.WorkflowInstanceId, state.Message ?? string.Empty);
    }
}
