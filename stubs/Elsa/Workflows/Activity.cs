// Stands in for Elsa 3 (Elsa.Workflows.Core), which no registry here serves: the activity model that
// GalmeRo.Workflows.Elsa builds its flowchart nodes on. Only the members it calls, plus the hook the stand-in engine runs.

namespace Elsa.Workflows;

public interface IActivity
{
    string Id { get; set; }

    IDictionary<string, object> CustomProperties { get; }
}

public abstract class Activity : IActivity
{
    public string Id { get; set; } = string.Empty;

    public string? Name { get; set; }

    /// <summary>
    /// Marks the activity that may begin a workflow; the flowchart's Start is what the engine runs first.
    /// </summary>
    public bool CanStartWorkflow { get; set; }

    public IDictionary<string, object> CustomProperties { get; set; } = new Dictionary<string, object>();

    /// <summary>
    /// The activity's work. It reports its end through the context (complete, complete with outcomes,
    /// or a bookmark); returning without any of these ends the branch.
    /// </summary>
    protected virtual ValueTask ExecuteAsync(ActivityExecutionContext context) => default;

    internal ValueTask ExecuteCoreAsync(ActivityExecutionContext context) => ExecuteAsync(context);
}

/// <summary>
/// An activity whose result (stored with SetResult) is of type <typeparamref name="TResult"/>.
/// </summary>
public abstract class Activity<TResult> : Activity
{
}
