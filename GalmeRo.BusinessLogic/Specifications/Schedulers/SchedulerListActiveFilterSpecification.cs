/*
 * Keeps scheduler rows by their IsActive flag. The constructor maps Active.Active to true and
 * every other Active value to false, and the expression compares IsActive with that bool.
 */
using System.Linq.Expressions;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Models.CustomQueryModels;

namespace GalmeRo.BusinessLogic.Specifications.Schedulers;

public sealed class SchedulerListActiveFilterSpecification : FilterSpecification<SchedulerCustomQueryResultItem>
{
    private readonly bool _isActive;

    public SchedulerListActiveFilterSpecification(Active active)
    {
        _isActive = (active == Active.Active);
    }

    public override Expression<Func<SchedulerCustomQueryResultItem, bool>> ToExpression()
    {
        return shedulerItem => shedulerItem.IsActive == _isActive;
    }

}
