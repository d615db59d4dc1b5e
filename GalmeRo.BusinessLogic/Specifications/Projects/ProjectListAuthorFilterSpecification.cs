/*
 * Matches project rows whose author id equals the user id string captured at construction.
 * ToExpression returns that comparison as an expression tree.
 */
using GalmeRo.Common.Models.CustomQueryModels;
using System.Linq.Expressions;

namespace GalmeRo.BusinessLogic.Specifications.Projects;

public sealed class ProjectListAuthorFilterSpecification(string userId) 
    : FilterSpecification<ProjectCustomQueryResultItem>
{
    private readonly string _userId = userId;

    public override Expression<Func<ProjectCustomQueryResultItem, bool>> ToExpression()
    {
        return projectItem => projectItem.AuthorId == _userId;
    }
}
