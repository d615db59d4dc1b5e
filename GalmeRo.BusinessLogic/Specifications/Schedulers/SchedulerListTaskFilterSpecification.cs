/*
 * Keeps scheduler rows that have a WorkDefinitionId equal to the stored work definition id; the
 * null check comes first, so rows without a work definition id never match.
 */
using System.Linq.Expressions;
using GalmeRo.Common.Models.CustomQueryModels;

namespace GalmeRo.BusinessLogic.Specifications.Schedulers;

public sealed class SchedulerListTaskFilterSpecification : FilterSpecification<SchedulerCustomQueryResultItem>
{
    private readonly long _workDefinitionId;


    public SchedulerListTaskFilterSpecification(long workDefinitionId)
    {
        _workDefinitionId = workDefinitionId;
    }

    public override Expression<Func<SchedulerCustomQueryResultItem, bool>> ToExpression()
    {
        return schedulerItem => schedulerItem.WorkDefinitionId != null && schedulerItem.WorkDefinitionId == _workDefinitionId;
    }

}
