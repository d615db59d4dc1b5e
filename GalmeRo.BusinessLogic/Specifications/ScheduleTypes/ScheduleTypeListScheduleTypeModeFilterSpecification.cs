/*
 * Keeps schedule type view models whose nested ScheduleType.ScheduleMode equals the stored mode,
 * comparing both enum values by their int numbers rather than by name.
 */
using System.Linq.Expressions;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.ViewModels;

namespace GalmeRo.BusinessLogic.Specifications.ScheduleTypes;

public sealed class ScheduleTypeListScheduleTypeModeFilterSpecification : FilterSpecification<ScheduleTypeViewModel>
{
    private readonly ScheduleMode _scheduleMode;

    public ScheduleTypeListScheduleTypeModeFilterSpecification(ScheduleMode scheduleMode)
    {
        _scheduleMode = scheduleMode;
    }

    public override Expression<Func<ScheduleTypeViewModel, bool>> ToExpression()
    {
        return item => (int)item.ScheduleType.ScheduleMode == (int)_scheduleMode;
    }

}
