// Stands in for Elsa 3 (Elsa.Workflows.Core): the engine. It runs a flowchart in-process: the Start
// activity first, then, for each completed activity, the targets of the connections leaving from the
// ports it reported; join nodes wait per their mode; an activity left on a bookmark holds the instance
// (status Running) until the bookmark is scheduled again; an escaping exception becomes an incident.

using System.Reflection;
using Elsa.Workflows.Activities;
using Elsa.Workflows.Activities.Flowchart.Activities;
using Elsa.Workflows.Activities.Flowchart.Contracts;
using Elsa.Workflows.Activities.Flowchart.Models;
using Elsa.Workflows.Models;
using Elsa.Workflows.State;

namespace Elsa.Workflows;

internal sealed class WorkflowRunner : IWorkflowRunner
{
    public Task<RunWorkflowResult> RunAsync(Workflow workflow, RunWorkflowOptions? options = null, CancellationToken cancellationToken = default)
    {
        // The options are ignored here: each run gets a new GUID as its instance id and no input,
        // whereas Elsa's runner takes the instance id and input from RunWorkflowOptions when they
        // are given.
        var workflowState = new WorkflowState(Guid.NewGuid().ToString(), workflow.Identity);
        var context = new WorkflowExecutionContext(new WorkflowGraph(workflow), workflowState, cancellationToken);

        context.Schedule(context.Flowchart.Start);

        return RunAsync(context);
    }

    public async Task<RunWorkflowResult> RunAsync(WorkflowExecutionContext workflowExecutionContext)
    {
        var context = workflowExecutionContext;
        var state = context.State;
        state.Status = WorkflowStatus.Running;

        do
        {
            while (context.TryDequeue(out var activity, out var bookmark))
            {
                if (context.CancellationToken.IsCancellationRequested)
                    throw new TaskCanceledException("The workflow run was cancelled.", null, context.CancellationToken);

                var activityContext = new ActivityExecutionContext(context, activity);
                context.Add(activityContext);

                try
                {
                    if (bookmark is null)
                    {
                        await ((Activity)activity).ExecuteCoreAsync(activityContext);
                    }
                    else
                    {
                        state.Bookmarks.Remove(bookmark);
                        await ResumeAsync(activityContext, bookmark);
                    }
                }
                catch (OperationCanceledException) when (context.CancellationToken.IsCancellationRequested)
                {
                    throw;
                }
                catch (Exception e)
                {
                    state.Incidents.Add(new ActivityIncident(activity.Id, e));
                    state.Status = WorkflowStatus.Finished;
                    return new RunWorkflowResult(state, context.Workflow);
                }

                if (activityContext.IsCompleted)
                {
                    state.CompletedActivityIds.Add(activity.Id);

                    foreach (var connection in context.Flowchart.Connections.Where(x =>
                                 x.Source.Activity == activity && activityContext.Outcomes.Contains(x.Source.Port)))
                    {
                        Arrive(context, connection);
                    }
                }
                else
                {
                    // Not completed: suspended on its bookmarks, or (with none) the branch ends here.
                    foreach (var created in activityContext.Bookmarks)
                        state.Bookmarks.Add(created);
                }
            }
        }
        while (ReleaseSettledJoins(context));

        state.Status = state.Bookmarks.Count > 0 ? WorkflowStatus.Running : WorkflowStatus.Finished;
        return new RunWorkflowResult(state, context.Workflow);
    }

    private static ValueTask ResumeAsync(ActivityExecutionContext activityContext, Bookmark bookmark)
    {
        if (bookmark.CallbackMethodName is null)
            return activityContext.CompleteActivityAsync();

        var callback = activityContext.Activity.GetType()
            .GetMethod(bookmark.CallbackMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)!
            .CreateDelegate<Func<ActivityExecutionContext, ValueTask>>(activityContext.Activity);

        return callback(activityContext);
    }

    private static void Arrive(WorkflowExecutionContext context, Connection connection)
    {
        var target = connection.Target.Activity;

        if (target is not IJoinNode join)
        {
            context.Schedule(target);
            return;
        }

        if (join.Mode == ForkJoinMode.WaitAny)
        {
            CancelInboundBranches(context, target);
            context.Schedule(target);
            return;
        }

        var arrivals = context.State.JoinArrivals;
        if (!arrivals.TryGetValue(target.Id, out var arrived))
            arrivals[target.Id] = arrived = [];

        arrived.Add(connection.Source.Activity.Id);

        if (InboundSources(context.Flowchart, target).All(x => arrived.Contains(x.Id)))
        {
            arrivals.Remove(target.Id);
            context.Schedule(target);
        }
    }

    /// <summary>
    /// With nothing left to run, a WaitAll join that has arrivals runs when none of its missing inbound
    /// activities can still be reached from a waiting bookmark. Returns true if a join was scheduled.
    /// </summary>
    private static bool ReleaseSettledJoins(WorkflowExecutionContext context)
    {
        var released = false;

        foreach (var (joinId, arrived) in context.State.JoinArrivals.ToList())
        {
            var join = context.FindActivityById(joinId)!;
            var missing = InboundSources(context.Flowchart, join).Where(x => !arrived.Contains(x.Id));
            var waiting = context.State.Bookmarks.Select(x => context.FindActivityById(x.ActivityId)!);

            if (missing.Any(source => waiting.Any(from => CanReach(context.Flowchart, from, source, join))))
                continue;

            context.State.JoinArrivals.Remove(joinId);
            context.Schedule(join);
            released = true;
        }

        return released;
    }

    /// <summary>
    /// A WaitAny join that runs stops the other branches leading to it: their scheduled activities and
    /// their bookmarks are dropped.
    /// </summary>
    private static void CancelInboundBranches(WorkflowExecutionContext context, IActivity join)
    {
        var ancestors = new HashSet<IActivity>();
        var pending = new Stack<IActivity>(InboundSources(context.Flowchart, join));

        while (pending.TryPop(out var activity))
        {
            if (activity == join || !ancestors.Add(activity))
                continue;

            foreach (var source in InboundSources(context.Flowchart, activity))
                pending.Push(source);
        }

        context.Unschedule(ancestors.Contains);

        foreach (var bookmark in context.State.Bookmarks.Where(x => ancestors.Contains(context.FindActivityById(x.ActivityId)!)).ToList())
            context.State.Bookmarks.Remove(bookmark);
    }

    private static IEnumerable<IActivity> InboundSources(Flowchart flowchart, IActivity activity) =>
        flowchart.Connections.Where(x => x.Target.Activity == activity).Select(x => x.Source.Activity).Distinct();

    private static bool CanReach(Flowchart flowchart, IActivity from, IActivity to, IActivity barrier)
    {
        var visited = new HashSet<IActivity>();
        var pending = new Stack<IActivity>([from]);

        while (pending.TryPop(out var activity))
        {
            if (activity == to)
                return true;

            if (activity == barrier || !visited.Add(activity))
                continue;

            foreach (var connection in flowchart.Connections.Where(x => x.Source.Activity == activity))
                pending.Push(connection.Target.Activity);
        }

        return false;
    }
}
