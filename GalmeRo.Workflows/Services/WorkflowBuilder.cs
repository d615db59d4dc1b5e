/*
 * Builds a runnable MasterWorkflow from a stored activity sequence. It creates the workflow with
 * start data, then resolves each activity model into an implementation bound to the workflow's
 * context. Each activity's parameters are registered in that context under the implementation id
 * before the activity is added. Connections are added last, after every activity is in place.
 */
using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Core.Activities;
using GalmeRo.Workflows.Core.Models.Workflow;
using GalmeRo.Workflows.Core.Workflows;

namespace GalmeRo.Workflows.Services;

internal sealed class WorkflowBuilder
{
    private readonly IActivityImplemetationProvider _activityProvider;

    public WorkflowBuilder(IActivityImplemetationProvider activityProvider, ActivityLogger activityLogger)
    {
        _activityProvider = activityProvider;
    }
    public MasterWorkflow Build(long schemaId, string name, ActivitySequenceModel activitySequence, string userId, string userName, WorkflowStartTypes startType, Guid? instanceId = null)
    {
        var workflow = new MasterWorkflow(new WorkflowStartModel
        {
            SchemaId = schemaId,
            Name = name,
            Parameters = activitySequence.Parameters,
            UserId = userId,
            UserName = userName,
            StartType = startType,
            InstanceId = instanceId
        });

        foreach (var activityModel in activitySequence.Activities)
        {
            var activity = _activityProvider.GetActivityImplementation(activityModel, workflow.Context);

            // The parameters are keyed by the implementation's Id, not by the model, so lookups at
            // run time go through the resolved activity.
            activity.WorkflowContext.AddActivityParameter(activity.Implementation.Id, activityModel.Parameters);

            workflow.AddActivity(activity);
        }

        // Each connection model is wrapped in a MasterActivityConnection in sequence order.
        foreach (var activityConnection in activitySequence.Connections)
        {
            workflow.AddConnection(new MasterActivityConnection(activityConnection));
        }

        return workflow;
    }
}
