/*
 * Matches project rows whose access group id equals the group id captured at construction.
 * ToExpression returns that comparison as an expression tree.
 */
using GalmeRo.Common.Models.CustomQueryModels;
using System.Linq.Expressions;

namespace GalmeRo.BusinessLogic.Specifications.Projects;

public sealed class ProjectListGroupFilterSpecification(int groupId) : 
    FilterSpecification<ProjectCustomQueryResultItem>
{
    private readonly int _groupId = groupId;

    public override Expression<Func<ProjectCustomQueryResultItem, bool>> ToExpression()
    {
        return projectItem => projectItem.AccessGroupId == _groupId;
    }
}
