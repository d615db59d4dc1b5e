/*
 * Keeps scheduler rows whose ScheduleDefinition.Id equals the stored schedule type id;
 * SchedulerListFilterExtensions adds it when the schedule type fast filter yields a value.
 */
using System.Linq.Expressions;
using GalmeRo.Common.Models.CustomQueryModels;

namespace GalmeRo.BusinessLogic.Specifications.Schedulers;

public sealed class SchedulerListScheduleTypeFilterSpecification : FilterSpecification<SchedulerCustomQueryResultItem>
{
    private readonly int _scheduleTypeId;


    public SchedulerListScheduleTypeFilterSpecification(int scheduleTypeId)
    {
        _scheduleTypeId = scheduleTypeId;
    }

    public override Expression<Func<SchedulerCustomQueryResultItem, bool>> ToExpression()
    {
        return schedulerItem => schedulerItem.ScheduleDefinition.Id == _scheduleTypeId ;
    }

}
