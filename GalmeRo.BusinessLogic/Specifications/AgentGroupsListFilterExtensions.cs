/*
 * Converts an AgentGroupsListFilter into an agent group predicate; only the search term is
 * supported, and a null or empty term leaves the empty specification unchanged.
 */
using System;
using System.Linq.Expressions;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.ViewModels;

namespace GalmeRo.BusinessLogic.Specifications
{
    public static class AgentGroupsListFilterExtensions
		{
		    public static Expression<Func<AgentGroupListItem, bool>> ToExpression(
		        this AgentGroupsListFilter filter) =>
		        filter.ToSpecifications().ToExpression();
		
		    public static FilterSpecification<AgentGroupListItem>
		        ToSpecifications(this AgentGroupsListFilter filter)
		    {
		        FilterSpecification<AgentGroupListItem> spec = new EmptyFilterSpecification<AgentGroupListItem>();
		
		        // The term is passed on unchanged; the specification wraps it in a LIKE pattern.
		        if (!string.IsNullOrEmpty(filter.SearchTerm))
		            spec = spec.And(new AgentGroupListSearchTermFilterSpecification(filter.SearchTerm));
		
		        return spec;
		    }
		}
}
