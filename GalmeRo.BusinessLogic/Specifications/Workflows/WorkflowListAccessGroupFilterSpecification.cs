/*
 * Keeps only workflow schemas whose AccessGroupId equals the id given at construction, as a plain
 * equality test.
 */
using System.Linq.Expressions;
using GalmeRo.Workflows.Core.Data.Models;

namespace GalmeRo.BusinessLogic.Specifications.Workflows;

public sealed class WorkflowListAccessGroupFilterSpecification : FilterSpecification<WorkflowSchema>
{
    private readonly long _accessGroupId;

    public WorkflowListAccessGroupFilterSpecification(long accessGroupId)
    {
        _accessGroupId = accessGroupId;
    }

    public override Expression<Func<WorkflowSchema, bool>> ToExpression()
    {
        return item => item.AccessGroupId == _accessGroupId;
    }
}
