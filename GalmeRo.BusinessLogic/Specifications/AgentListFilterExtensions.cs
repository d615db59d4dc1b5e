/*
 * Turns an AgentListFilter into one LINQ predicate over agent query rows. ToSpecifications starts
 * from an empty specification and ANDs on one specification for each criterion present: the search
 * term first, then the agent group, access group and host fast filters, each read from the fast
 * filters with TryGetValue. ToExpression then collapses the combined specification into a single
 * expression tree for a query provider to translate.
 */
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using System;
using System.Linq.Expressions;

namespace GalmeRo.BusinessLogic.Specifications
{
    public static class AgentListFilterExtensions
    {
        public static Expression<Func<AgentCustomQueryResultItem, bool>> ToExpression(this AgentListFilter filter)
        {
            return filter.ToSpecifications().ToExpression();
        }

        /// <summary>
        /// Construct Specification by AgentListFilter
        /// Combine Specification by AND operator
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public static FilterSpecification<AgentCustomQueryResultItem> ToSpecifications(this AgentListFilter filter)
        {
            // Empty specification by default

            FilterSpecification<AgentCustomQueryResultItem> filterSpecifications = new EmptyFilterSpecification<AgentCustomQueryResultItem>();

            // A null or empty term adds no condition, so it never narrows the list.
            if (!string.IsNullOrEmpty(filter.SearchTerm))

            {
                filterSpecifications = filterSpecifications.And(new Agents.AgentListSearchTermFilterSpecification(filter.SearchTerm));
            }

            // Parse FastFilter by type;
            // Note:Decouple the types  and the Specification
            if (filter.FastFilters.TryGetValue(FilterElements.AgentGroup, out int agentGroupId)) 
            {
                filterSpecifications = filterSpecifications.And(new Agents.AgentListAgentGroupFilterSpecification(agentGroupId));
            }

            // Parse FastFilter by type; 
            if (filter.FastFilters.TryGetValue(FilterElements.AccessGroup, out int agentAccessGroupId))
            {
                filterSpecifications = filterSpecifications.And(new Agents.AgentListAccessGroupFilterSpecification(agentAccessGroupId));
            }


            // Parse FastFilter by type;             
            if (filter.FastFilters.TryGetValue(FilterElements.Host, out long computerFilterId))
            {
                // The host id is read as a long while the group ids are ints, so TryGetValue
                // converts the stored text to the type of each out variable.
                filterSpecifications = filterSpecifications.And(new Agents.AgentListHostFilterSpecification(computerFilterId));
            }

            return filterSpecifications;
        }  
    }
}
