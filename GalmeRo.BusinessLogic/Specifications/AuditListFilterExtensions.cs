/*
 * Turns an AuditListFilter into one predicate over audit query rows. ToSpecifications begins with
 * an empty specification and ANDs on the search term, then the period, user, loggable action and
 * section fast filters, each added only when present. TryGetValue converts each fast filter's text
 * to the type of its out variable: Period, LoggableAction and Sections are enums parsed by name,
 * and the user id stays a string. ToExpression folds the result into a single expression tree.
 */
using GalmeRo.Common.Enums;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Enums;
using System;
using System.Linq.Expressions;

namespace GalmeRo.BusinessLogic.Specifications
{
    public static class AuditListFilterExtensions
    {
        public static Expression<Func<AuditCustomQueryResultItem, bool>> ToExpression(this AuditListFilter filter)
        {
            return filter.ToSpecifications().ToExpression();
        }

        /// <summary>
        /// Construct Specification by AuditListFilter
        /// Combine Specification by AND operator
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public static FilterSpecification<AuditCustomQueryResultItem> ToSpecifications(this AuditListFilter filter)
        {
            // Empty specification by default

            FilterSpecification<AuditCustomQueryResultItem> filterSpecifications = new EmptyFilterSpecification<AuditCustomQueryResultItem>();

            if (!string.IsNullOrEmpty(filter.SearchTerm))
            {
                // A term equal to the lowercased name of the zero value of FilterElements is
                // skipped, so it adds no search condition. Any other non-empty term becomes a LIKE
                // search.
                if (filter.SearchTerm != default(FilterElements).ToString().ToLower())
                {
                    filterSpecifications = filterSpecifications.And(
                        new AuditListSearchTermFilterSpecification(filter.SearchTerm));
                }
            }

            // Parse FastFilter by type;
            // Note:Decouple the types from the Specification
            if (filter.FastFilters.TryGetValue(FilterElements.Period, out Period period))
            {
                filterSpecifications = filterSpecifications.And(
                    new AuditListPeriodFilterSpecification(period));
            }

            // Convert.ChangeType from string to string hands the text through unchanged, so the
            // user id is compared exactly as sent.
            if (filter.FastFilters.TryGetValue(FilterElements.User, out string userId))
            {
                filterSpecifications = filterSpecifications.And(
                    new AuditListUserFilterSpecification(userId));
            }

            // Enum values are parsed ignoring case, and Enum.Parse also accepts a numeric string,
            // so either a member name or its number works here.
            if (filter.FastFilters.TryGetValue(FilterElements.LoggableAction, out LoggableAction loggableAction))
            {
                filterSpecifications = filterSpecifications.And(
                    new AuditListLoggableActionFilterSpecification(loggableAction));
            }

            if (filter.FastFilters.TryGetValue(FilterElements.Sections, out Sections sections))
            {
                filterSpecifications = filterSpecifications.And(
                    new AuditListSectionsFilterSpecification(sections));
            }

            return
                filterSpecifications;
        }
    }
}
