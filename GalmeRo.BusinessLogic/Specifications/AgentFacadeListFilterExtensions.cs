/*
 * Combines the agent facade list criteria into one predicate over AgentFacadeCustomQueryResultItem
 * by AND-ing specifications onto an empty one. The criteria are search term, agent group id,
 * access group id and host id, and each is added only when present.
 */
using System;
using System.Linq.Expressions;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.CustomQueryModels;

namespace GalmeRo.BusinessLogic.Specifications
{
    public static class AgentFacadeListFilterExtensions
    {
        public static Expression<Func<AgentFacadeCustomQueryResultItem, bool>> ToExpression(this AgentFacadeListFilter filter) =>
            filter.ToSpecifications().ToExpression();

        public static FilterSpecification<AgentFacadeCustomQueryResultItem> ToSpecifications(this AgentFacadeListFilter filter)
        {
            FilterSpecification<AgentFacadeCustomQueryResultItem> spec = new EmptyFilterSpecification<AgentFacadeCustomQueryResultItem>();

            // A null filter yields the empty specification rather than a NullReferenceException.
            if(filter is null)
                return spec;

            if (!string.IsNullOrEmpty(filter.SearchTerm))
                spec = spec.And(new Agents.AgentFacadeListSearchTermFilterSpecification(filter.SearchTerm));

            if (filter.FastFilters.TryGetValue(Common.Models.Enums.FilterElements.AgentGroup, out int agentGroupId))
                spec = spec.And(new Agents.AgentFacadeListAgentGroupFilterSpecification(agentGroupId));

            // The AccessGroup fast filter value is passed to the group specification as an
            // environment id.
            if (filter.FastFilters.TryGetValue(Common.Models.Enums.FilterElements.AccessGroup, out int environmentId))
                spec = spec.And(new Agents.AgentFacadeListGroupFilterSpecification(environmentId));

            // The host id is read as long, while the group ids above are read as int.
            if (filter.FastFilters.TryGetValue<long>(Common.Models.Enums.FilterElements.Host, out var host))
            {
                spec = spec.And(new Agents.AgentFacadeListHostFilterSpecification(host));
            }

            return spec;
        }
    }
}
