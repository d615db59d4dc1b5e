/*
 * Matches projects whose name, active version number, author name or access group name contains
 * the search term, using LIKE with the term wrapped in %. Only the access group comparison lowers
 * both sides, and the others follow the database's comparison rules. Nullable names are checked
 * for null first.
 */
using Microsoft.EntityFrameworkCore;
using GalmeRo.Common.Models.CustomQueryModels;
using System.Linq.Expressions;

namespace GalmeRo.BusinessLogic.Specifications.Projects;

public sealed class ProjectListSearchTermFilterSpecification(string searchTerm) : 
    FilterSpecification<ProjectCustomQueryResultItem>
{
    private readonly string _searchTerm = searchTerm;

    public override Expression<Func<ProjectCustomQueryResultItem, bool>> ToExpression()
    {
        var likePattern = $"%{_searchTerm}%";

        return item =>
            EF.Functions.Like(item.Name, likePattern) ||
            EF.Functions.Like(item.ActiveVersionNum, likePattern) ||
            (item.AuthorName != null && EF.Functions.Like(item.AuthorName, likePattern)) ||
            (item.AccessGroupName != null &&
             EF.Functions.Like(item.AccessGroupName.ToLower(), likePattern.ToLower()));
    }
}
