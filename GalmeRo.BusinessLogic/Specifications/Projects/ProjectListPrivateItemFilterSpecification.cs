/*
 * Matches only projects whose privacy flag equals the given value and whose author is the given
 * user. With either flag value, the rows are therefore limited to that user's own projects.
 */
using GalmeRo.Common.Identity;
using GalmeRo.Common.Models.CustomQueryModels;
using System.Linq.Expressions;

namespace GalmeRo.BusinessLogic.Specifications.Projects;

public sealed class ProjectListPrivateItemFilterSpecification(bool isPrivate, IMasterUser user) :
    FilterSpecification<ProjectCustomQueryResultItem>
{
    private readonly bool _isPrivate = isPrivate;
    private readonly IMasterUser _user = user;

    public override Expression<Func<ProjectCustomQueryResultItem, bool>> ToExpression()
    {
        return projectItem => projectItem.IsPrivate == _isPrivate &&
                              projectItem.AuthorId != null &&
                              projectItem.AuthorId == _user.Id;
    }
}
