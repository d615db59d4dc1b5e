/*
 * Combines a scheduler list filter's search term and fast filters into one specification. Each
 * present value is added through And in a fixed order: search term, active state, work definition,
 * workflow schema, schedule type, then access group. ToExpression returns the combined predicate
 * over SchedulerCustomQueryResultItem; with nothing set, only the empty specification remains.
 */
using System.Linq.Expressions;
using GalmeRo.Common.Extensions;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Filters.Models.Filters;

namespace GalmeRo.BusinessLogic.Specifications.Schedulers;

public static class SchedulerListFilterExtensions
{
    public static Expression<Func<SchedulerCustomQueryResultItem, bool>> ToExpression(this SchedulerListFilter filter)
    {
        return filter.ToSpecifications().ToExpression();
    }

    public static FilterSpecification<SchedulerCustomQueryResultItem> ToSpecifications(this SchedulerListFilter filter)
    {
        FilterSpecification<SchedulerCustomQueryResultItem> specification = new EmptyFilterSpecification<SchedulerCustomQueryResultItem>();

        if (!string.IsNullOrEmpty(filter.SearchTerm))
        {
            specification = specification.And(new SchedulerListSearchTermFilterSpecification(filter.SearchTerm));
        }


        // Active is read as the Active enum and turned into a bool by its specification.
        if (filter.FastFilters.TryGetValue(FilterElements.Active, out Active active))
        {
            specification = specification.And(new SchedulerListActiveFilterSpecification(active));
        }
        // Work definition, workflow schema, schedule type and access group ids are read as int.
        // The task, process and group specifications take long, so those ids widen on the way in.
        if (filter.FastFilters.TryGetValue(FilterElements.WorkDefinition, out int workDefinitionId))
        {
            specification = specification.And(new SchedulerListTaskFilterSpecification(workDefinitionId));
        }
        if (filter.FastFilters.TryGetValue(FilterElements.WorkflowSchema, out int workflowSchemaId))
        {
            specification = specification.And(new SchedulerListProcessFilterSpecification(workflowSchemaId));
        }
        if (filter.FastFilters.TryGetValue(FilterElements.ScheduleType, out int scheduleTypeId))
        {
            specification = specification.And(new SchedulerListScheduleTypeFilterSpecification(scheduleTypeId));
        }
        if (filter.FastFilters.TryGetValue(FilterElements.AccessGroup, out int groupId))
        {
            specification = specification.And(new SchedulerListGroupFilterSpecification(groupId));
        }

        return specification;
    }
}
