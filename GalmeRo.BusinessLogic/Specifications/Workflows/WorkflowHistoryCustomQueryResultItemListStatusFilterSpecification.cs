/*
 * Keeps workflow history rows in one workflow status, as chosen in the status fast filter.
 */
namespace GalmeRo.BusinessLogic.Specifications.Workflows;

using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Core.Data.CustomQueries;

public sealed class WorkflowHistoryCustomQueryResultItemListStatusFilterSpecification : FilterSpecification<WorkflowHistoryCustomQueryResultItem>
{
    private readonly WorkflowStatuses _status;

    public WorkflowHistoryCustomQueryResultItemListStatusFilterSpecification(WorkflowStatuses status)
    {
        _status = status;
    }

    public override Expression<Func<WorkflowHistoryCustomQueryResultItem, bool>> ToExpression()
    {
        // The enum value is compared for equality, so only rows with exactly this status pass.
        return item => item.Status == _status;
    }
}
