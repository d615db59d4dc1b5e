// Stands in for Elsa 3 (Elsa.Workflows.Core): a named point where a workflow waits until it is resumed.

namespace Elsa.Workflows.Models;

public sealed class Bookmark
{
    internal Bookmark(string name, string activityId, string? callbackMethodName)
    {
        Name = name;
        ActivityId = activityId;
        CallbackMethodName = callbackMethodName;
    }

    public string Name { get; }

    internal string ActivityId { get; }

    /// <summary>
    /// The method of the bookmarked activity that runs on resume; none completes the activity without an outcome.
    /// </summary>
    internal string? CallbackMethodName { get; }
}

public sealed class CreateBookmarkArgs
{
    public required string BookmarkName { get; init; }

    public Func<ActivityExecutionContext, ValueTask>? Callback { get; init; }
}
