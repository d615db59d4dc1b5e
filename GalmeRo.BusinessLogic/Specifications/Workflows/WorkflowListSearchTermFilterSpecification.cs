/*
 * Matches workflow schemas whose own name, or whose access group's name, contains the search term
 * through a LIKE pattern.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using GalmeRo.Workflows.Core.Data.Models;

namespace GalmeRo.BusinessLogic.Specifications.Workflows;

public sealed class WorkflowListSearchTermFilterSpecification : FilterSpecification<WorkflowSchema>
{
    private readonly string _searchTerm;

    public WorkflowListSearchTermFilterSpecification(string searchTerm)
    {
        _searchTerm = searchTerm;
    }

    public override Expression<Func<WorkflowSchema, bool>> ToExpression()
    {
        // The % on each side lets the term match anywhere. The null checks let a schema with no
        // access group still match on its own name.
        var searchPattern = $"%{_searchTerm}%";

        return item =>
            (item.Name != null && EF.Functions.Like(item.Name, searchPattern)) ||
            (item.AccessGroup != null && EF.Functions.Like(item.AccessGroup.Name, searchPattern));
    }
}
