/*
 * Keeps scheduler rows whose AccessGroupId equals the stored group id;
 * SchedulerListFilterExtensions adds it when the access group fast filter yields a value.
 */
using System.Linq.Expressions;
using GalmeRo.Common.Models.CustomQueryModels;

namespace GalmeRo.BusinessLogic.Specifications.Schedulers;

public sealed class SchedulerListGroupFilterSpecification : FilterSpecification<SchedulerCustomQueryResultItem>
{
    private readonly long _groupId;


    public SchedulerListGroupFilterSpecification(long groupId)
    {
        _groupId = groupId;
    }

    public override Expression<Func<SchedulerCustomQueryResultItem, bool>> ToExpression()
    {
        return shedulerItem => shedulerItem.AccessGroupId == _groupId;
    }

}
