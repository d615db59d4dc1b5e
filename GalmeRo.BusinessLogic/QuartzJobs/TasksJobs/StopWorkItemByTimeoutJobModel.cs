namespace GalmeRo.BusinessLogic.QuartzJobs.TasksJobs;

/// <summary>
/// Job data of <see cref="StopWorkItemByTimeoutJob"/>: the work item to stop.
/// </summary>
[Serializable]
public class StopWorkItemByTimeoutJobModel
{
    public long WorkItemId { get; set; }
}
