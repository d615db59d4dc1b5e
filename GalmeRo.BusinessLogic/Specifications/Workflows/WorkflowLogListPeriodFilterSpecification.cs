/*
 * Keeps log rows whose StartTime is at or after the given date, an inclusive lower bound with no
 * upper bound. WorkflowLogListFilterExtensions passes the start of the chosen period.
 */
using System.Linq.Expressions;
using GalmeRo.Workflows.Core.Data.CustomQueries;

namespace GalmeRo.BusinessLogic.Specifications.Workflows;

public sealed class WorkflowLogListPeriodFilterSpecification : FilterSpecification<WorkflowLogCustomQueryResultItem>
{
    private readonly DateTime _dateFrom;

    public WorkflowLogListPeriodFilterSpecification(DateTime dateFrom)
    {
        _dateFrom = dateFrom;
    }

    public override Expression<Func<WorkflowLogCustomQueryResultItem, bool>> ToExpression()
    {
        return item => item.StartTime >= _dateFrom;
    }
}
