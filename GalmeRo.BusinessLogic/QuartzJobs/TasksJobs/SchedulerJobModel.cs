namespace GalmeRo.BusinessLogic.QuartzJobs.TasksJobs;

/// <summary>
/// Job data of <see cref="SchedulerJob"/>: the scheduler whose work definition or workflow is started.
/// </summary>
[Serializable]
public class SchedulerJobModel
{
    public long SchedulerId { get; set; }
}
