using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Contracts.Models;

/// <summary>
/// The editable fields of a work (task) queue.
/// </summary>
public abstract class TaskQueueApiModel
{
    public string Name { get; set; }

    public string Description { get; set; }

    public WorkQueueType Type { get; set; }

    public List<long> RobotLicensesIds { get; set; }

    public long? AccessGroupId { get; set; }
}
