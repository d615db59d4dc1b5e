/*
 * Keeps workflow history rows that started at or after a given date.
 */
namespace GalmeRo.BusinessLogic.Specifications.Workflows;

using GalmeRo.Workflows.Core.Data.CustomQueries;

public sealed class WorkflowHistoryCustomQueryResultItemListPeriodFilterSpecification : FilterSpecification<WorkflowHistoryCustomQueryResultItem>
{
    private readonly DateTime _dateFrom;

    public WorkflowHistoryCustomQueryResultItemListPeriodFilterSpecification(DateTime dateFrom)
    {
        _dateFrom = dateFrom;
    }

    public override Expression<Func<WorkflowHistoryCustomQueryResultItem, bool>> ToExpression()
    {
        // The bound is inclusive, and StartTime is compared as stored, so the caller must pass a
        // date in the same time basis.
        return item => item.StartTime >= _dateFrom;
    }
}
