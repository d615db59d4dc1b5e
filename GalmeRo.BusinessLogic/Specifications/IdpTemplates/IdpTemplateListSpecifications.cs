/*
 * Turns an IDP template list filter into a predicate over templates. ToSpecifications starts from
 * an empty specification and ANDs in a search term specification, which matches the template name
 * or its access group name, and an access group specification, which matches by group id.
 * ToExpression returns the composed expression.
 */
using System;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Idp.Entities;

namespace GalmeRo.BusinessLogic.Specifications.IdpTemplates
{
    public static class IdpTemplateListFilterExtensions
    {
        public static Expression<Func<IdpTemplate, bool>> ToExpression(this IdpTemplateListFilter filter)
        {
            return filter.ToSpecifications().ToExpression();
        }

        public static FilterSpecification<IdpTemplate> ToSpecifications(this IdpTemplateListFilter filter)
        {
            FilterSpecification<IdpTemplate> specifications = new EmptyFilterSpecification<IdpTemplate>();

            if (!string.IsNullOrEmpty(filter.SearchTerm))
            {
                specifications = specifications.And(new IdpTemplateListSearchTermFilterSpecification(filter.SearchTerm));
            }

            // The access group filter is independent of the search term; when both are present, a
            // row must pass both.
            if (filter.FastFilters.TryGetValue(FilterElements.AccessGroup, out long groupId))
            {
                specifications = specifications.And(new IdpTemplateListAccessGroupFilterSpecification(groupId));
            }

            return specifications;
        }
    }

    public sealed class IdpTemplateListSearchTermFilterSpecification : FilterSpecification<IdpTemplate>
    {
        private readonly string _searchTerm;

        public IdpTemplateListSearchTermFilterSpecification(string searchTerm)
        {
            _searchTerm = searchTerm;
        }

        public override Expression<Func<IdpTemplate, bool>> ToExpression()
        {
            var pattern = $"%{_searchTerm}%";
            // The group name comparison lowercases both sides, so "Inv" becomes "%inv%" and
            // matches a group named "Inventory"; templates without a group can match only by their
            // own name.
            return item => EF.Functions.Like(item.Name, pattern)
                           || (item.AccessGroupId != null 
                               && EF.Functions.Like(item.AccessGroup.Name.ToLower(), pattern.ToLower()));
        }
    }
    
    public sealed class IdpTemplateListAccessGroupFilterSpecification : FilterSpecification<IdpTemplate>
    {
        private readonly long _accessGroupId;

        public IdpTemplateListAccessGroupFilterSpecification(long accessGroupId)
        {
            _accessGroupId = accessGroupId;
        }

        public override Expression<Func<IdpTemplate, bool>> ToExpression()
        {
            // Templates whose AccessGroupId is null never equal the requested id, so they are
            // excluded.
            return item => item.AccessGroupId == _accessGroupId;
        }
    }
}
