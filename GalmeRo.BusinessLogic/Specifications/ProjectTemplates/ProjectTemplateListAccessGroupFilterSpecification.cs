/*
 * Matches project template list rows whose AccessGroupId equals the id given at construction;
 * ProjectTemplateListFilterExtensions adds it when the access group fast filter yields a value.
 */
using System.Linq.Expressions;
using GalmeRo.Common.Models.CustomQueryModels;

namespace GalmeRo.BusinessLogic.Specifications.ProjectTemplates;

public sealed class ProjectTemplateListAccessGroupFilterSpecification : FilterSpecification<ProjectTemplateCustomQueryResultItem>
{
    private readonly long _accessGroupId;

    public ProjectTemplateListAccessGroupFilterSpecification(long accessGroupId)
    {
        _accessGroupId = accessGroupId;
    }

    public override Expression<Func<ProjectTemplateCustomQueryResultItem, bool>> ToExpression()
    {
        return item => item.AccessGroupId == _accessGroupId;
    }
}
