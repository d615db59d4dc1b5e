/*
 * Runs a work item for each child activity listed in this activity's parameters, all at the same
 * time, and merges their outputs into its own results. For each target id it reads that child's
 * stored parameters from the workflow context and builds a RunWorkCommand. It registers the work
 * definition id, publishes a Started child state and hands the run to the work activity service on
 * the thread pool. A continuation on each run publishes Failed or Succeed with the child's
 * outputs. HandleAsync waits for every run and flattens the first work result of each into one
 * list.
 */
using GalmeRo.EventHandling.Abstractions.Models.Messages;
using GalmeRo.EventHandling.Abstractions.Services.Internal;
using GalmeRo.Workflows.Contracts.Extensions;
using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Contracts.Models.Activitites;
using GalmeRo.Workflows.Contracts.Models.Enums;
using GalmeRo.Workflows.Contracts.Models.Parameters;
using GalmeRo.Workflows.Contracts.Models.Presentation;
using GalmeRo.Workflows.Core.Data.Serializers;
using GalmeRo.Workflows.Core.Exceptions;
using GalmeRo.Workflows.Services.Handlers;

namespace GalmeRo.Workflows.Activities;

public sealed class ParallelExecutionActivity(IWorkActivityService activityService, InternalEventObservable<ChildActivityStateChangedMessage> childActivityStateObservableProvider)
    : ActivityImplementation, IActivityImplementation
{
    ActivityBehaviors IActivityImplementation.Behavior => ActivityBehaviors.Composite;

    public override ActivityInterface ActivityInterface => new()
    {
        Parameters = [],
        Results = []
    };

    /// <summary>
    /// HasErrorPath is false and there is no Failed port. Child failures show up only as a Failed
    /// state message and as the exception that Task.WhenAll rethrows below.
    /// </summary>
    public override BlockInterface BlockInterface => new()
    {
        Ports =
        [
            new(allignment: ActivityPortAlignment.Left,
                outcome: PortOutcomes.Out),
            new(allignment: ActivityPortAlignment.Bottom,
                outcome: PortOutcomes.InBottom)
        ],
        HasErrorPath = false,
        PortComposition = PortCompositions.Group
    };

    public override async Task<List<ActivityResult>> HandleAsync(List<ActivityParameter> parameters, Dictionary<Guid, List<ActivityResult>> results, CancellationToken cancellationToken)
    {
        // Target ids keep parameter order and duplicates are kept, so a child listed twice is run
        // twice.
        var activityParameters = new ParallelExecutionParameters(parameters);
        var workTasks = new List<Task<List<WorkResultModel>>>();
        foreach (Guid targetActivityId in activityParameters.TargetActivityIds)
        {
            // The child's own configured parameters, not this activity's, decide which work is run
            // and with which inputs.
            var targetActivityParameters = WorkflowContext.ListActivityParametersById(targetActivityId);
            var runWorkParameters = new RunWorkActivity.RunWorkParameters(targetActivityParameters);
            var command = new RunWorkCommand
            {
                WorkDefinitionId = runWorkParameters.WorkId,
                ActivityId = targetActivityId,
                WorkflowSchemaId = WorkflowContext.SchemaId,
                WorkflowInstanceId = WorkflowContext.InstanceId,
                ActivityParameters = runWorkParameters.ListWorkParameters(),
                WorkflowParameters = WorkflowContext.Parameters.ToList()
            };

            // The id is recorded on the shared workflow context before the run is scheduled.
            WorkflowContext.AddWorkDefinitionId(command.WorkDefinitionId);

            // Child states are published under RunWorkActivity's full type name, so each child
            // appears as a run-work step even though it is driven from here.
            string runWorkActivityUniqName = typeof(RunWorkActivity).FullName!;
            // This is awaited before scheduling, so each child's Started message goes out before
            // its run begins, one child at a time.
            await SendChildStatusChangedAsync(runWorkActivityUniqName,
                ActivityStatuses.Started,
                targetActivityParameters,
                []);

            // Task.Run with a lambda that returns a Task unwraps to the inner
            // Task<List<WorkResultModel>>. Each entry in workTasks therefore completes when the
            // run completes, not when it is scheduled.
            workTasks.Add(Task.Run(() =>
            {
                var task = activityService.RunWorkAsync([command], results, cancellationToken);

                // The continuation is neither awaited nor stored, so it publishes the outcome
                // state independently of the Task.WhenAll below.
                task.ContinueWith(async (Task<List<WorkResultModel>> taskResult) =>
                {
                    if(taskResult.IsFaulted)
                    {
                        // On failure the full exception text, including inner exceptions, becomes
                        // the state message, and the child reports no results.
                        SendChildStatusChangedAsync(runWorkActivityUniqName,
                            ActivityStatuses.Failed,
                            targetActivityParameters,
                            [],
                            taskResult.Exception!.ToString()).ConfigureAwait(false).GetAwaiter().GetResult();
                    }
                    else
                    {
                        // The task has already completed here, so this await returns its value at
                        // once.
                        var workResults = await taskResult;
                        // Only the first WorkResultModel's script parameters count. For example, a
                        // run returning two models with outputs A and B reports just A.
                        var childResults = workResults.Count > 0 ? workResults[0].ScriptParameters.Select(x => new ActivityResult(x.Name, x.ActivityDataType, x.Value)).ToList() : [];
                    
                        SendChildStatusChangedAsync(runWorkActivityUniqName,
                            ActivityStatuses.Succeed,
                            targetActivityParameters,
                            childResults).ConfigureAwait(false).GetAwaiter().GetResult();
                    }
                    
                }, cancellationToken);
                
                return task;

            }, cancellationToken));
        }

        // If any run faulted, Task.WhenAll rethrows and no merged results are returned. Otherwise
        // null or empty lists are dropped, and each child's first work result adds its script
        // parameters in target order. Two children yielding X and Y give [X, Y].
        return await Task.FromResult((await Task.WhenAll(workTasks))
            .Where(p => p != null && p.Count > 0)
            .SelectMany(p => p[0].ScriptParameters.Select(x => new ActivityResult(x.Name, x.ActivityDataType, x.Value)))
            .ToList());
    }
    
    /// <summary>
    /// Builds a one-entry state carrying this composite's Id and Name, or "ChildRunWorkActivity"
    /// when Name is null, together with the child's parameters and results. It then publishes that
    /// state on the child-state observable.
    /// </summary>
    private async Task SendChildStatusChangedAsync(string uniqueName, ActivityStatuses currentActivityStatus,
        List<ActivityParameter> parameters, List<ActivityResult> results, string? message = null)
    {
        var activityState = new ActivityStateModel
        {
            WorkflowSchemaId = WorkflowContext.SchemaId,
            WorkflowSchemaName = WorkflowContext.Name,
            WorkflowInstanceId = WorkflowContext.InstanceId,
            ActivityId = Id,
            ActivityName = Name ?? "ChildRunWorkActivity",
            UniqueName = uniqueName,
            ActivityStatus = currentActivityStatus,
            Message = message,
            IsCurrent = true,
            Parameters = parameters,
            Results = results
        };

        await childActivityStateObservableProvider.PublishAsync(new ChildActivityStateChangedMessage
        {
            States = [activityState]
        });
    }

    /// <summary>
    /// Collects target ids from every ChildRunWorkActivityParameter and ignores other parameter
    /// types. A parameter with no TargetActivityId makes .Value throw InvalidOperationException.
    /// </summary>
    private class ParallelExecutionParameters
    {
        private readonly List<Guid> _targetActivityIds;

        public ParallelExecutionParameters(List<ActivityParameter> parameters)
        {
            _targetActivityIds = parameters
                .Where(x => x is ActivityParameter.ChildRunWorkActivityParameter)
                .Cast<ActivityParameter.ChildRunWorkActivityParameter>()
                .Select(x => x.TargetActivityId!.Value).ToList();   
        }

        public List<Guid> TargetActivityIds => _targetActivityIds;
    }
}
