/*
 * Keeps workflow history rows with one start type, as chosen in the start-type fast filter.
 */
namespace GalmeRo.BusinessLogic.Specifications.Workflows;

using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Core.Data.CustomQueries;

public sealed class WorkflowHistoryCustomQueryResultItemListStartTypeFilterSpecification : FilterSpecification<WorkflowHistoryCustomQueryResultItem>
{
    private readonly WorkflowStartTypes _startType;

    public WorkflowHistoryCustomQueryResultItemListStartTypeFilterSpecification(WorkflowStartTypes startType)
    {
        _startType = startType;
    }

    public override Expression<Func<WorkflowHistoryCustomQueryResultItem, bool>> ToExpression()
    {
        // This is plain equality on the enum value, so rows with any other start type are
        // excluded.
        return item => item.StartType == _startType;
    }
}
