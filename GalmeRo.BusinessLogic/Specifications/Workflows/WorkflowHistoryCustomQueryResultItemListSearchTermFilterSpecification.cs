/*
 * Keeps workflow history rows whose comment or schema name contains the search term, using SQL
 * LIKE through Entity Framework Core.
 */
namespace GalmeRo.BusinessLogic.Specifications.Workflows;

using Microsoft.EntityFrameworkCore;

using GalmeRo.Workflows.Core.Data.CustomQueries;

public sealed class WorkflowHistoryCustomQueryResultItemListSearchTermFilterSpecification
    : FilterSpecification<WorkflowHistoryCustomQueryResultItem>
{
    private readonly string _searchTerm;

    public WorkflowHistoryCustomQueryResultItemListSearchTermFilterSpecification(string searchTerm)
    {
        _searchTerm = searchTerm;
    }

    public override Expression<Func<WorkflowHistoryCustomQueryResultItem, bool>> ToExpression()
    {
        // Wrapping the term in % lets it match anywhere, and a % or _ inside the term keeps its
        // LIKE meaning.
        var pattern = $"%{_searchTerm}%";

        // A null comment is skipped, so such rows can match only by schema name.
        return procHistItem =>
            (procHistItem.Comment != null && EF.Functions.Like(procHistItem.Comment, pattern)) ||
            EF.Functions.Like(procHistItem.WorkflowSchemaName, pattern);
    }
}
