/*
 * Keeps only log rows that belong to one workflow instance, by comparing WorkflowInstanceId with
 * the given Guid. WorkflowLogListFilterExtensions uses it alone, in place of every other
 * criterion.
 */
using System.Linq.Expressions;
using GalmeRo.Workflows.Core.Data.CustomQueries;

namespace GalmeRo.BusinessLogic.Specifications.Workflows;

public sealed class WorkflowLogListInstanceFilterSpecification : FilterSpecification<WorkflowLogCustomQueryResultItem>
{
    private readonly Guid _instanceId;

    public WorkflowLogListInstanceFilterSpecification(Guid instanceId)
    {
        _instanceId = instanceId;
    }

    public override Expression<Func<WorkflowLogCustomQueryResultItem, bool>> ToExpression()
    {
        return item => item.WorkflowInstanceId == _instanceId;
    }
}
