/*
 * Builds one specification from a project template list filter's search term and fast filters,
 * with each present value adding its own specification through And. ToSpecifications returns the
 * composed specification, and ToExpression turns it into a single predicate over
 * ProjectTemplateCustomQueryResultItem. With no search term and no matching fast filters, the
 * result is the empty specification alone.
 */
using System.Linq.Expressions;
using GalmeRo.Common.Extensions;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Filters.Models.Filters;

namespace GalmeRo.BusinessLogic.Specifications.ProjectTemplates;

public static class ProjectTemplateListFilterExtensions
{
    public static Expression<Func<ProjectTemplateCustomQueryResultItem, bool>> ToExpression(this ProjectTemplateListFilter filter)
    {
        return filter.ToSpecifications().ToExpression();
    }

    public static FilterSpecification<ProjectTemplateCustomQueryResultItem> ToSpecifications(this ProjectTemplateListFilter filter)
    {
        // Starting from the empty specification lets each check below extend the chain with And,
        // without a special case for the first condition.
        FilterSpecification<ProjectTemplateCustomQueryResultItem> specification = new EmptyFilterSpecification<ProjectTemplateCustomQueryResultItem>();

        if (!string.IsNullOrEmpty(filter.SearchTerm))
        {
            specification = specification.And(new ProjectTemplateListSearchTermFilterSpecification(filter.SearchTerm));
        }

        // The user fast filter is read as a string and skipped when null; access group and
        // template type are read as int and ProjectTemplateType.
        if (filter.FastFilters.TryGetValue(FilterElements.UserModel, out string? author) && author is not null)
        {
            specification = specification.And(new ProjectTemplateListAuthorFilterSpecification(author));
        }

        if (filter.FastFilters.TryGetValue(FilterElements.AccessGroup, out int accessGroupId))
        {
            specification = specification.And(new ProjectTemplateListAccessGroupFilterSpecification(accessGroupId));
        }

        if (filter.FastFilters.TryGetValue(FilterElements.ProjectTemplateType, out ProjectTemplateType projectTemplateType))
        {
            specification = specification.And(new ProjectTemplateListTemplateTypeFilterSpecification(projectTemplateType));
        }
        return specification;
    }

}
