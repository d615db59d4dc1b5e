/*
 * Keeps workflow history rows whose WorkflowSchemaId equals the given id. It backs the filter's
 * own schema id and tests the same column as the process specification.
 */
namespace GalmeRo.BusinessLogic.Specifications.Workflows;

using GalmeRo.Workflows.Core.Data.CustomQueries;

public sealed class WorkflowHistoryCustomQueryResultItemListSchemaIdFilterSpecification : FilterSpecification<WorkflowHistoryCustomQueryResultItem>
{
    private readonly long _id;

    public WorkflowHistoryCustomQueryResultItemListSchemaIdFilterSpecification(long id)
    {
        _id = id;
    }

    public override Expression<Func<WorkflowHistoryCustomQueryResultItem, bool>> ToExpression()
    {
        return item => item.WorkflowSchemaId == _id;
    }
}
