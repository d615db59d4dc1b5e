/*
 * Keeps log rows whose WorkflowSchemaId equals the given id. WorkflowLogListFilterExtensions
 * passes the WorkflowSchema fast filter, read as int and widened to long here.
 */
using System.Linq.Expressions;
using GalmeRo.Workflows.Core.Data.CustomQueries;

namespace GalmeRo.BusinessLogic.Specifications.Workflows;

public sealed class WorkflowLogListSchemaFilterSpecification : FilterSpecification<WorkflowLogCustomQueryResultItem>
{
    private readonly long _workflowId;

    public WorkflowLogListSchemaFilterSpecification(long workflowId)
    {
        _workflowId = workflowId;
    }

    public override Expression<Func<WorkflowLogCustomQueryResultItem, bool>> ToExpression()
    {
        return item => item.WorkflowSchemaId == _workflowId;
    }
}
