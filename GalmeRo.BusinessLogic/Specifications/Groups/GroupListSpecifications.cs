/*
 * Builds filters for the access group list in two forms. AccessGroupListExpressionTextBuilder
 * turns custom filter items into predicate text, joining one parenthesised clause per item with "
 * AND ". Only string items produce real conditions. AccessGroupListFilterExtensions composes typed
 * specifications, and the only criterion it adds is the search term. The name specification
 * compares names exactly and is not used by ToSpecifications.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.EntityFrameworkCore;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Enums;
using System.Linq.Expressions;
using GalmeRo.Common.Models.CustomQueryModels;

namespace GalmeRo.BusinessLogic.Specifications.Groups
{
    public static class AccessGroupListExpressionTextBuilder
    {
        /// <summary>
        /// Accepts only identifier segments joined by dots: "Owner.Name" matches, while "1x", "a b"
        /// or "a.(b)" do not, so only plain member paths are placed into the text.
        /// </summary>
        private static readonly Regex MemberPathPattern =
            new Regex(@"^[A-Za-z_][A-Za-z0-9_]*(\.[A-Za-z_][A-Za-z0-9_]*)*$", RegexOptions.CultureInvariant);

        public static string GetCustomFilterString(AccessGroupListFilter filter, int clientTimeZoneOffset)
        {
            // LockoutEnabled and any field id that is not a member path are dropped here, so
            // neither produces a clause or an AND separator.
            var filterItems = filter.CustomFilters.Where(w => w.FieldId != "LockoutEnabled" && IsMemberPath(w.FieldId)).ToList();
            var filterBuilder = new StringBuilder();

            for (var i = 0; i < filterItems.Count; i++)
            {
                var filterItem = filterItems[i];
                switch (filterItem.ValueType)
                {
                    case FilterValueTypes.String:
                        // When Value is null or empty, value stays null and interpolates as
                        // nothing, so the clause compares against the literal "".
                        string value = null;
                        if (!string.IsNullOrEmpty(filterItem.Value))
                        {
                            value = ExpressionTextBuilder.EscapeStringForExpression(filterItem.Value);
                        }

                        // For negative conditions, a null or empty field counts as a match; for
                        // example, DoesNotContain "x" keeps rows whose field is empty.
                        if (filterItem.ConditionOperator == FilterConditions.DoesNotContain)
                        {
                            filterBuilder.Append($"(string.IsNullOrEmpty({filterItem.FieldId}) || !{filterItem.FieldId}.Contains(\"{value}\"))");
                        }
                        else if (filterItem.ConditionOperator == FilterConditions.NotEqual)
                        {
                            filterBuilder.Append($"(string.IsNullOrEmpty({filterItem.FieldId}) || {filterItem.FieldId} != \"{value}\")");
                        }
                        else
                        {
                            // The operator's enum name is used as the method name; for example,
                            // Equals with "abc" on Name gives (Name != null &&
                            // Name.Equals("abc")).
                            filterBuilder.Append($"({filterItem.FieldId} != null && {filterItem.FieldId}.{filterItem.ConditionOperator}(\"{value}\"))");
                        }

                        break;
                    case FilterValueTypes.SelectOrString:
                    case FilterValueTypes.Number:
                    case FilterValueTypes.DateTime:
                    case FilterValueTypes.SelectOneOf:
                    case FilterValueTypes.Boolean:
                    default:
                        // Every non-string type writes an always-true clause, so the item filters
                        // nothing but the AND chain stays well formed.
                        filterBuilder.Append("(true = true)");
                        break;
                }

                // The separator is added after every clause except the last; for example, two
                // items give "(A) AND (B)", and an empty list gives "".
                if (i < filterItems.Count - 1)
                {
                    filterBuilder.Append(" AND ");
                }
            }

            return filterBuilder.ToString();
        }

        private static bool IsMemberPath(string fieldId)
        {
            return fieldId != null && MemberPathPattern.IsMatch(fieldId);
        }
    }

    public static class AccessGroupListFilterExtensions
    {
        public static Expression<Func<AccessGroupCustomQueryResultItem, bool>> ToExpression(this AccessGroupListFilter filter)
        {
            return filter.ToSpecifications().ToExpression();
        }

        /// <summary>
        /// Only the search term is applied; with no search term, the empty specification is
        /// returned.
        /// </summary>
        public static FilterSpecification<AccessGroupCustomQueryResultItem> ToSpecifications(this AccessGroupListFilter filter)
        {
            FilterSpecification<AccessGroupCustomQueryResultItem> specifications = new EmptyFilterSpecification<AccessGroupCustomQueryResultItem>();

            if (!string.IsNullOrEmpty(filter.SearchTerm))
            {
                specifications = specifications.And(new AccessGroupListSearchTermFilterSpecification(filter.SearchTerm));
            }

            return specifications;
        }
    }

    public sealed class AccessGroupListSearchTermFilterSpecification : FilterSpecification<AccessGroupCustomQueryResultItem>
    {
        private readonly string _searchTerm;

        public AccessGroupListSearchTermFilterSpecification(string searchTerm)
        {
            _searchTerm = searchTerm;
        }

        /// <summary>
        /// The term is wrapped as %term% and passed to LIKE unescaped, so any % or _ in the term
        /// also acts as a wildcard; rows with a null Name never match.
        /// </summary>
        public override Expression<Func<AccessGroupCustomQueryResultItem, bool>> ToExpression()
        {
            var pattern = $"%{_searchTerm}%";
            return (auditItem) =>
                    (auditItem.Name != null && EF.Functions.Like(auditItem.Name, pattern));
        }
    }

    public sealed class AccessGroupListNameFilterSpecification : FilterSpecification<AccessGroupCustomQueryResultItem>
    {
        private readonly string _name;

        public AccessGroupListNameFilterSpecification(string name)
        {
            _name = name;
        }

        public override Expression<Func<AccessGroupCustomQueryResultItem, bool>> ToExpression()
        {
            // Exact equality; a different case or surrounding spaces mean no match, subject to the
            // database collation when the expression is translated.
            return item => item.Name == _name;
        }
    }

}
