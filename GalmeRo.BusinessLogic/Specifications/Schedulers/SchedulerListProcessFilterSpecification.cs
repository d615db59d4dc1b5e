/*
 * Keeps scheduler rows that have a WorkflowSchemaId equal to the stored id; the null check comes
 * first, so rows without a workflow schema id never match.
 */
using System.Linq.Expressions;
using GalmeRo.Common.Models.CustomQueryModels;

namespace GalmeRo.BusinessLogic.Specifications.Schedulers;

public sealed class SchedulerListProcessFilterSpecification : FilterSpecification<SchedulerCustomQueryResultItem>
{
    private readonly long _workflowSchemaId;


    public SchedulerListProcessFilterSpecification(long workflowSchemaId)
    {
        _workflowSchemaId = workflowSchemaId;
    }

    public override Expression<Func<SchedulerCustomQueryResultItem, bool>> ToExpression()
    {
        return schedulerItem => schedulerItem.WorkflowSchemaId != null && schedulerItem.WorkflowSchemaId == _workflowSchemaId;
    }

}
