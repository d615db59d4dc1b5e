/*
 * Keeps project template rows whose ProjectTemplateType equals the stored type; both sides are
 * compared as int values, so the match rests on the enum's underlying number, not its name.
 */
using System.Linq.Expressions;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Models.CustomQueryModels;

namespace GalmeRo.BusinessLogic.Specifications.ProjectTemplates;

public sealed class ProjectTemplateListTemplateTypeFilterSpecification : FilterSpecification<ProjectTemplateCustomQueryResultItem>
{
    private readonly ProjectTemplateType _projectTemplateType;

    public ProjectTemplateListTemplateTypeFilterSpecification(ProjectTemplateType projectTemplateType)
    {
        _projectTemplateType = projectTemplateType;
    }

    public override Expression<Func<ProjectTemplateCustomQueryResultItem, bool>> ToExpression()
    {
        return projectTemplate => (int)projectTemplate.ProjectTemplateType == (int)_projectTemplateType;
    }
}
