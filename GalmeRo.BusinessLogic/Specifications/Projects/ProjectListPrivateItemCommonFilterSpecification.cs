/*
 * Hides private projects from non-admin users, except the ones they authored. A row passes when
 * the user is an admin, when the project is not private, or when its author id equals the user's
 * id.
 */
using GalmeRo.Common.Identity;
using GalmeRo.Common.Models.CustomQueryModels;
using System.Linq.Expressions;

namespace GalmeRo.BusinessLogic.Specifications.Projects;

public sealed class ProjectListPrivateItemCommonFilterSpecification(IMasterUser user) :
    FilterSpecification<ProjectCustomQueryResultItem>
{
    private readonly IMasterUser _user = user;

    public override Expression<Func<ProjectCustomQueryResultItem, bool>> ToExpression()
    {
        return projectItem => _user.IsAdmin ||
                              !projectItem.IsPrivate ||
                              projectItem.AuthorId != null && projectItem.AuthorId == _user.Id;
    }
}
