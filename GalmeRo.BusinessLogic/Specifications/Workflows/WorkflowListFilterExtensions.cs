/*
 * Turns a workflow list filter into one predicate over WorkflowSchema. It starts from
 * EmptyFilterSpecification and adds, with And, a specification for each criterion present: the
 * search term, a ProcessStatus fast filter read as WorkflowStatuses, and an AccessGroup fast
 * filter read as int. ToExpression returns the combined expression.
 */
using System.Linq.Expressions;
using GalmeRo.Common.ViewModels;
using GalmeRo.Common.Filters.Models.Filters.Workflows;
using GalmeRo.Common.Constants;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Core.Data.Models;

namespace GalmeRo.BusinessLogic.Specifications.Workflows;

public static class WorkflowListFilterExtensions
{
    public static Expression<Func<WorkflowSchema, bool>> ToExpression(this WorkflowListFilter filter)
    {
        var specification = ToSpecifications(filter);

        return specification.ToExpression();
    }

    public static FilterSpecification<WorkflowSchema> ToSpecifications(this WorkflowListFilter filter)
    {
        FilterSpecification<WorkflowSchema> specification = new EmptyFilterSpecification<WorkflowSchema>();

        if (!string.IsNullOrEmpty(filter.SearchTerm))
        {
            specification = specification.And(new WorkflowListSearchTermFilterSpecification(filter.SearchTerm));
        }

        if (filter.FastFilters.TryGetValue(FilterElements.ProcessStatus, out WorkflowStatuses approveStatus))
        {
            specification = specification.And(new WorkflowListStatusFilterSpecification(approveStatus));
        }

        // The access group id is read as int and widened to long for the specification's
        // constructor.
        if (filter.FastFilters.TryGetValue(FilterElements.AccessGroup, out int accessGroupId))
        {
            specification = specification.And(new WorkflowListAccessGroupFilterSpecification(accessGroupId));
        }

        return specification;
    }
}
