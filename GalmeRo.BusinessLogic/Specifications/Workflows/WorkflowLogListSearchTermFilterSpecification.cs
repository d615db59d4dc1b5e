/*
 * Matches log rows whose workflow schema name or activity name contains the search term, through
 * LIKE patterns that EF Core translates.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using GalmeRo.Workflows.Core.Data.CustomQueries;

namespace GalmeRo.BusinessLogic.Specifications.Workflows;

public sealed class WorkflowLogListSearchTermFilterSpecification : FilterSpecification<WorkflowLogCustomQueryResultItem>
{
    private readonly string _searchTerm;

    public WorkflowLogListSearchTermFilterSpecification(string searchTerm)
    {
        _searchTerm = searchTerm;
    }

    public override Expression<Func<WorkflowLogCustomQueryResultItem, bool>> ToExpression()
    {
        // The % on each side lets the term match anywhere in either column.
        var searchPattern = $"%{_searchTerm}%";

        return item =>
            EF.Functions.Like(item.WorkflowSchemaName!, searchPattern) ||
            EF.Functions.Like(item.ActivityName!, searchPattern);
    }
}
