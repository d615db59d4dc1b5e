/*
 * Describes a work queue with its type, the robot license ids attached to it and an optional
 * access group exposed through IRestrictedEntity.
 */
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.BusinessLogic.Abstractions.Models.WorkQueues;

public record WorkQueueModel : IRestrictedEntity
{
    public long Id { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public WorkQueueType Type { get; set; }
    public List<long> RobotLicensesIds { get; set; }
    public long? AccessGroupId { get; set; }
}
