/*
 * Matches project template rows whose name, active version number, author name or access group
 * name contains the search term, using EF Core LIKE calls that are translated into the query.
 */
using System.Linq.Expressions;
using GalmeRo.Common.Models.CustomQueryModels;
using Microsoft.EntityFrameworkCore;

namespace GalmeRo.BusinessLogic.Specifications.ProjectTemplates;

public sealed class ProjectTemplateListSearchTermFilterSpecification : FilterSpecification<ProjectTemplateCustomQueryResultItem>
{
    private readonly string _searchTerm;

    public ProjectTemplateListSearchTermFilterSpecification(string searchTerm)
    {
        _searchTerm = searchTerm;
    }

    public override Expression<Func<ProjectTemplateCustomQueryResultItem, bool>> ToExpression()
    {
        // Wrapping the term in % makes each LIKE a substring match, e.g. "abc" becomes "%abc%";
        // the nullable names are checked first, and the access group name is lowered on both
        // sides.
        var likeExpression = $"%{_searchTerm}%";
        return item =>
            EF.Functions.Like(item.Name, likeExpression) ||
            EF.Functions.Like(item.ActiveVersionNum, likeExpression) ||
            (item.AuthorName != null && EF.Functions.Like(item.AuthorName, likeExpression)) ||
            (item.AccessGroupName != null && EF.Functions.Like(item.AccessGroupName.ToLower(), likeExpression.ToLower()));
    }
}
