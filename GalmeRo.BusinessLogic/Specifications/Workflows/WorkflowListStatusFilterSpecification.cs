/*
 * Keeps only workflow schemas whose LastStatus equals the given status.
 * WorkflowListFilterExtensions adds it when a ProcessStatus fast filter is present.
 */
using System.Linq.Expressions;
using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Core.Data.Models;

namespace GalmeRo.BusinessLogic.Specifications.Workflows;

public sealed class WorkflowListStatusFilterSpecification : FilterSpecification<WorkflowSchema>
{
    private readonly WorkflowStatuses _status;

    public WorkflowListStatusFilterSpecification(WorkflowStatuses status)
    {
        _status = status;
    }

    public override Expression<Func<WorkflowSchema, bool>> ToExpression()
    {
        return item => item.LastStatus == _status;
    }
}
