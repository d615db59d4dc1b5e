/*
 * Identifies one activity within one workflow run by pairing two Guids, given as text or as Guid,
 * and renders the pair as one pipe-separated string.
 */
namespace GalmeRo.Workflows.Core.Activities;

public sealed class ActivityUniqueKey
{
    /// <summary>
    /// Guid.Parse throws on null or malformed text, so both strings must be valid Guids; the first
    /// argument is stored in WorkflowInstanceId.
    /// </summary>
    public ActivityUniqueKey(string activityInstanceId, string activityId) : this(Guid.Parse(activityInstanceId), Guid.Parse(activityId))
    {
    }

    public ActivityUniqueKey(Guid activityInstanceId, string activityId) : this(activityInstanceId, Guid.Parse(activityId))
    {
    }

    public ActivityUniqueKey(Guid activityInstanceId, Guid activityId)
    {
        WorkflowInstanceId = activityInstanceId;
        ActivityId = activityId;
    }

    /// <summary>
    /// Идентификатор экземпляра выполнения процесса.
    /// </summary>
    public Guid WorkflowInstanceId { get; init; }

    /// <summary>
    /// Идентификатор исполняемой задачи процесса.
    /// </summary>
    public Guid ActivityId { get; init; }

    public override string ToString()
    {
        return $"{WorkflowInstanceId}|{ActivityId}";
    }
}
