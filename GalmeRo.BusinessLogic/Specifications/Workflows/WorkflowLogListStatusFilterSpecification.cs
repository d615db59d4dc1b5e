/*
 * Keeps log rows whose Status equals the given WorkflowStatuses value.
 * WorkflowLogListFilterExtensions adds it from a ProcessStatus fast filter when no instance id is
 * set.
 */
using System.Linq.Expressions;
using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Core.Data.CustomQueries;

namespace GalmeRo.BusinessLogic.Specifications.Workflows;

public sealed class WorkflowLogListStatusFilterSpecification : FilterSpecification<WorkflowLogCustomQueryResultItem>
{
    private readonly WorkflowStatuses _status;

    public WorkflowLogListStatusFilterSpecification(WorkflowStatuses status)
    {
        _status = status;
    }

    public override Expression<Func<WorkflowLogCustomQueryResultItem, bool>> ToExpression()
    {
        return item => item.Status == _status;
    }
}
