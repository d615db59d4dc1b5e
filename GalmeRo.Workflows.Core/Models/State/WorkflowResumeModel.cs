using GalmeRo.Workflows.Core.Activities;

namespace GalmeRo.Workflows.Core.Models.State;

/// <summary>
/// Provides a model that used for workflow resuming after bookmarking
/// </summary>
public sealed class WorkflowResumeModel
{
    public WorkflowResumeModel(
        long workfkowSchemaId,
        Guid workflowInstanceId,
        Guid? activityId,
        params string[] values)
    {
        WorkflowSchemaId = workfkowSchemaId;
        WorkflowInstanceId = workflowInstanceId;
        ActivityId = activityId;
        // With no values passed, params gives an empty array, not null; a caller may still pass an
        // explicit null.
        Values = values;
    }

    #region Properties

    /// <summary>
    /// Bookmark's identifier
    /// </summary>
    public string BookmarkId
    {
        get
        {
            // With no activity there is no bookmark, so an empty string is returned rather than a
            // key.
            if (ActivityId == null)
                return string.Empty;

            // The key combines the instance and activity ids, so one activity in two instances
            // gives two different bookmarks.
            return new ActivityUniqueKey(WorkflowInstanceId, (Guid)ActivityId).ToString();
        }
    }
    /// <summary>
    /// Unique workflow schema identifier
    /// </summary>
    public long WorkflowSchemaId { get; set; } = 0;
    /// <summary>
    /// Unique workflow instance identifier
    /// </summary>
    public Guid WorkflowInstanceId { get; set; } = Guid.Empty;
    /// <summary>
    /// Activity's instance identifier
    /// </summary>
    public Guid? ActivityId { get; set; } = null;
    /// <summary>
    /// Values which you want to pass to the workflows when you will resume it
    /// </summary>
    public string[] Values { get; set; } = [];

    #endregion
}
