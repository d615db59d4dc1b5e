/*
 * Keeps workflow history rows of one workflow schema and backs the schema fast filter.
 */
namespace GalmeRo.BusinessLogic.Specifications.Workflows;

using GalmeRo.Workflows.Core.Data.CustomQueries;

public sealed class WorkflowHistoryCustomQueryResultItemListProcessFilterSpecification : FilterSpecification<WorkflowHistoryCustomQueryResultItem>
{
    private readonly long _schemaId;

    public WorkflowHistoryCustomQueryResultItemListProcessFilterSpecification(long processId)
    {
        // The constructor's processId is stored as the schema id and compared with
        // WorkflowSchemaId.
        _schemaId = processId;
    }

    public override Expression<Func<WorkflowHistoryCustomQueryResultItem, bool>> ToExpression()
    {
        return item => item.WorkflowSchemaId == _schemaId;
    }
}
