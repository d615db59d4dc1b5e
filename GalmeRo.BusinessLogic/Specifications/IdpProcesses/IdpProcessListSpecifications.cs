/*
 * Turns an IDP process list filter into a predicate; the search term is the only criterion, and it
 * is applied as a LIKE match on the process name, starting from an empty specification.
 */
using System;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.CustomQueryModels;

namespace GalmeRo.BusinessLogic.Specifications.IdpProcesses
{
    public static class IdpProcessListFilterExtensions
    {
        public static Expression<Func<IdpProcessCustomQueryResultItem, bool>> ToExpression(this IdpProcessListFilter filter)
        {
            return filter.ToSpecifications().ToExpression();
        }

        public static FilterSpecification<IdpProcessCustomQueryResultItem> ToSpecifications(this IdpProcessListFilter filter)
        {
            FilterSpecification<IdpProcessCustomQueryResultItem> specifications = new EmptyFilterSpecification<IdpProcessCustomQueryResultItem>();

            // A null or empty search term adds nothing, so the empty specification is returned as
            // is.
            if (!string.IsNullOrEmpty(filter.SearchTerm))
            {
                specifications = specifications.And(new IdpProcessListSearchTermFilterSpecification(filter.SearchTerm));
            }

            return specifications;
        }
    }

    public sealed class IdpProcessListSearchTermFilterSpecification : FilterSpecification<IdpProcessCustomQueryResultItem>
    {
        private readonly string _searchTerm;

        public IdpProcessListSearchTermFilterSpecification(string searchTerm)
        {
            _searchTerm = searchTerm;
        }

        public override Expression<Func<IdpProcessCustomQueryResultItem, bool>> ToExpression()
        {
            var pattern = $"%{_searchTerm}%";
            // The term is wrapped as %term%; any wildcard characters in it are passed on to LIKE
            // unchanged.
            return item => EF.Functions.Like(item.Name, pattern);
        }
    }
}
