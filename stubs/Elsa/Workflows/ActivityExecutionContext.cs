// Stands in for Elsa 3 (Elsa.Workflows.Core): the context one activity runs in. Results are kept in the
// workflow's memory under the activity id; completion, outcomes and bookmarks are read by the engine.

using Elsa.Workflows.Models;

namespace Elsa.Workflows;

public sealed class ActivityExecutionContext
{
    internal ActivityExecutionContext(WorkflowExecutionContext workflowExecutionContext, IActivity activity)
    {
        WorkflowExecutionContext = workflowExecutionContext;
        Activity = activity;
    }

    public WorkflowExecutionContext WorkflowExecutionContext { get; }

    public IActivity Activity { get; }

    public CancellationToken CancellationToken => WorkflowExecutionContext.CancellationToken;

    public bool IsCompleted { get; internal set; }

    internal string[] Outcomes { get; private set; } = [];

    internal List<Bookmark> Bookmarks { get; } = [];

    public void SetResult(object? value) => WorkflowExecutionContext.State.Memory.Blocks[Activity.Id] = value;

    /// <summary>
    /// The last result stored for the activity in this workflow instance, or null.
    /// </summary>
    public object? GetResult(IActivity activity) => WorkflowExecutionContext.State.Memory.Blocks.GetValueOrDefault(activity.Id);

    /// <summary>
    /// Completes the activity without an outcome: no outbound connection is followed.
    /// </summary>
    public ValueTask CompleteActivityAsync(object? result = null)
    {
        if (result is not null)
            SetResult(result);

        IsCompleted = true;
        return default;
    }

    /// <summary>
    /// Completes the activity; the engine follows the outbound connections leaving from these ports.
    /// </summary>
    public ValueTask CompleteActivityWithOutcomesAsync(params string[] outcomes)
    {
        Outcomes = outcomes;
        IsCompleted = true;
        return default;
    }

    /// <summary>
    /// Suspends the activity on a named bookmark; the workflow waits until the bookmark is resumed, and then
    /// the callback (a method of the activity) runs in a new context.
    /// </summary>
    public Bookmark CreateBookmark(CreateBookmarkArgs args)
    {
        var bookmark = new Bookmark(args.BookmarkName, Activity.Id, args.Callback?.Method.Name);
        Bookmarks.Add(bookmark);
        return bookmark;
    }
}
