/*
 * Keeps project template rows whose AuthorId equals the stored user id;
 * ProjectTemplateListFilterExtensions adds it only when the user fast filter yields a non-null
 * value.
 */
using System.Linq.Expressions;
using GalmeRo.Common.Models.CustomQueryModels;

namespace GalmeRo.BusinessLogic.Specifications.ProjectTemplates;

public sealed class ProjectTemplateListAuthorFilterSpecification : FilterSpecification<ProjectTemplateCustomQueryResultItem>
{
    private readonly string _userId;

    public ProjectTemplateListAuthorFilterSpecification(string userId)
    {
        _userId = userId;
    }

    public override Expression<Func<ProjectTemplateCustomQueryResultItem, bool>> ToExpression()
    {
        return projectItem => projectItem.AuthorId == _userId;
    }
}
