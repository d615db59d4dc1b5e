// Stands in for Elsa 3 (Elsa.Workflows.Core): one workflow instance being run: its flowchart, its state
// (kept in memory) and the queue of activities scheduled to run next.

using Elsa.Workflows.Activities;
using Elsa.Workflows.Activities.Flowchart.Activities;
using Elsa.Workflows.Models;
using Elsa.Workflows.State;

namespace Elsa.Workflows;

public sealed class WorkflowExecutionContext
{
    private readonly Queue<(IActivity Activity, Bookmark? Bookmark)> _scheduled = new();
    private readonly List<ActivityExecutionContext> _activityExecutionContexts = [];

    internal WorkflowExecutionContext(WorkflowGraph workflowGraph, WorkflowState workflowState, CancellationToken cancellationToken)
    {
        Workflow = workflowGraph.Workflow;
        Flowchart = (Flowchart)workflowGraph.Workflow.Root;
        State = workflowState;
        CancellationToken = cancellationToken;

        var lookup = new Dictionary<IActivity, IActivity?> { [Flowchart] = null };
        foreach (var activity in Flowchart.Activities)
            lookup[activity] = Flowchart;
        NodeActivityLookup = lookup;

        // Activities completed before a suspension keep their results available to later ones.
        foreach (var activityId in workflowState.CompletedActivityIds)
            _activityExecutionContexts.Add(new ActivityExecutionContext(this, FindActivityById(activityId)!) { IsCompleted = true });
    }

    /// <summary>
    /// Each activity of the graph (the flowchart included), mapped to the activity that contains it.
    /// </summary>
    public IReadOnlyDictionary<IActivity, IActivity?> NodeActivityLookup { get; }

    public IEnumerable<ActivityExecutionContext> ActivityExecutionContexts => _activityExecutionContexts;

    internal Workflow Workflow { get; }

    internal Flowchart Flowchart { get; }

    internal WorkflowState State { get; }

    internal CancellationToken CancellationToken { get; }

    /// <summary>
    /// Restores the context of a suspended instance over its workflow graph, ready for a bookmark to be scheduled.
    /// </summary>
    public static Task<WorkflowExecutionContext> CreateAsync(
        IServiceProvider serviceProvider,
        WorkflowGraph workflowGraph,
        WorkflowState workflowState,
        string? correlationId = null,
        string? parentWorkflowInstanceId = null,
        IDictionary<string, object>? input = null,
        IDictionary<string, object>? properties = null,
        CancellationToken cancellationToken = default)
    {
        workflowState.CorrelationId = correlationId;
        workflowState.ParentWorkflowInstanceId = parentWorkflowInstanceId;
        workflowState.Input = input ?? new Dictionary<string, object>();
        workflowState.Properties = properties ?? new Dictionary<string, object>();

        return Task.FromResult(new WorkflowExecutionContext(workflowGraph, workflowState, cancellationToken));
    }

    public IActivity? FindActivityById(string activityId) => NodeActivityLookup.Keys.FirstOrDefault(x => x.Id == activityId);

    /// <summary>
    /// Schedules the bookmarked activity's callback; it runs when the context is run.
    /// </summary>
    public void ScheduleBookmark(Bookmark bookmark) => _scheduled.Enqueue((FindActivityById(bookmark.ActivityId)!, bookmark));

    internal void Schedule(IActivity activity) => _scheduled.Enqueue((activity, null));

    internal bool TryDequeue(out IActivity activity, out Bookmark? bookmark)
    {
        var found = _scheduled.TryDequeue(out var item);
        (activity, bookmark) = item;
        return found;
    }

    internal void Unschedule(Func<IActivity, bool> predicate)
    {
        var kept = _scheduled.Where(x => !predicate(x.Activity)).ToList();
        _scheduled.Clear();
        foreach (var item in kept)
            _scheduled.Enqueue(item);
    }

    internal void Add(ActivityExecutionContext activityExecutionContext) => _activityExecutionContexts.Add(activityExecutionContext);
}
