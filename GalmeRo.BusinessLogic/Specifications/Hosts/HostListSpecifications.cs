/*
 * Builds filters for the host list in two forms. HostListExpressionTextBuilder turns custom filter
 * items into predicate text, writing one clause per kept item and joining them with " AND ". Name
 * and id lookups go through a navigation member, except for the "Host" field, which refers to the
 * row's own Id and Name. HostListFilterExtensions composes typed specifications from the search
 * term and the access group fast filter, applied to the host's name and its access group.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.EntityFrameworkCore;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Enums;
using System.Linq.Expressions;
using GalmeRo.Common.Models.CustomQueryModels;

namespace GalmeRo.BusinessLogic.Specifications.Hosts
{
    public static class HostListExpressionTextBuilder
    {
        /// <summary>
        /// Field ids must be dotted identifier paths, such as "AccessGroup.Name", or they are
        /// dropped before any text is built.
        /// </summary>
        private static readonly Regex MemberPathPattern =
            new Regex(@"^[A-Za-z_][A-Za-z0-9_]*(\.[A-Za-z_][A-Za-z0-9_]*)*$", RegexOptions.CultureInvariant);

        public static string GetCustomFilterString(HostListFilter filter)
        {
            // LockoutEnabled, malformed field ids, name or string items without a value and other
            // value types are removed before the loop, so the separators only go between clauses
            // that remain.
            var filterItems = filter.CustomFilters.Where(w => w.FieldId != "LockoutEnabled" && IsMemberPath(w.FieldId)
                && (w.ValueType is FilterValueTypes.Number or FilterValueTypes.SelectOneOf
                    || (w.ValueType is FilterValueTypes.SelectOrString or FilterValueTypes.String && w.Value != null))).ToList();
            var filterBuilder = new StringBuilder();

            for (var i = 0; i < filterItems.Count; i++)
            {
                var filterItem = filterItems[i];
                
                switch (filterItem.ValueType)
                {
                    case FilterValueTypes.SelectOrString:
                        if (filterItem.Value != null)
                        {
                            var value = ExpressionTextBuilder.EscapeStringForExpression(filterItem.Value);
                            // "Host" refers to the row itself, so its fields are the root Id and
                            // Name; any other field id is treated as a navigation member.
                            var idField = filterItem.FieldId == "Host" ? "Id" : filterItem.FieldId + ".Id";
                            var nameField = filterItem.FieldId == "Host" ? "Name" : filterItem.FieldId + ".Name";
                            
                            if (filterItem.ConditionOperator == FilterConditions.Equals)
                            {
                                // For example, FieldId "Host" with Value "12" gives (Id != null &&
                                // Id = 12), and FieldId "AccessGroup" gives AccessGroup.Id
                                // instead.
                                filterBuilder.Append($"({idField} != null && {idField} = {ToIdLiteral(filterItem.Value)})");
                            }
                            else if (filterItem.ConditionOperator == FilterConditions.NotEqual)
                            {
                                // Case is ignored by lowercasing both sides, and a missing name
                                // counts as a match for the negative conditions.
                                filterBuilder.Append($"({nameField} == null || {nameField}.ToLower() != \"{value}\".ToLower())");
                            }
                            else if (filterItem.ConditionOperator == FilterConditions.DoesNotContain)
                            {
                                filterBuilder.Append($"({nameField} == null || !{nameField}.ToLower().Contains(\"{value}\".ToLower()))");
                            }
                            else
                            {
                                // The operator's enum name is used directly as the method called
                                // on the lowercased name.
                                filterBuilder.Append($"({nameField} != null && {nameField}.ToLower().{filterItem.ConditionOperator}(\"{value}\".ToLower()))");
                            }
                        }

                        break;
                    case FilterValueTypes.String:
                        // A null value writes no clause; such items are removed before the loop.
                        if (filterItem.Value != null)
                        {
                            var value = ExpressionTextBuilder.EscapeStringForExpression(filterItem.Value);
                            if (filterItem.ConditionOperator == FilterConditions.DoesNotContain)
                            {
                                // A null or empty field satisfies DoesNotContain and NotEqual; the
                                // other operators require a non-null field.
                                filterBuilder.Append($"(string.IsNullOrEmpty({filterItem.FieldId}) || !{filterItem.FieldId}.Contains(\"{value}\"))");
                            }
                            else if (filterItem.ConditionOperator == FilterConditions.NotEqual)
                            {
                                filterBuilder.Append($"(string.IsNullOrEmpty({filterItem.FieldId}) || {filterItem.FieldId} != \"{value}\")");
                            }
                            else
                            {
                                filterBuilder.Append($"({filterItem.FieldId} != null && {filterItem.FieldId}.{filterItem.ConditionOperator}(\"{value}\"))");
                            }
                        }

                        break;
                    case FilterValueTypes.Number:
                        // Only values that fit in int are written as bare numbers; anything else,
                        // including an overflowing long, is compared as a quoted string.
                        if (int.TryParse(filterItem.Value, out _))
                        {
                            filterBuilder.Append($"{filterItem.FieldId} = {filterItem.Value}");

                        }
                        else
                        {
                            filterBuilder.Append($"{filterItem.FieldId} = \"{ExpressionTextBuilder.EscapeStringForExpression(filterItem.Value ?? string.Empty)}\"");
                        }

                        break;
                    case FilterValueTypes.SelectOneOf:
                        // Agents is the only field tested by membership; any other SelectOneOf
                        // field writes an always-true clause, which keeps the join valid without
                        // filtering.
                        if (filterItem.FieldId == "Agents")
                        {
                            filterBuilder.Append($"(Agents.Any(Id == {ToIdLiteral(filterItem.Value)}))");
                        }
                        else
                        {
                            filterBuilder.Append("(true = true)");
                        }

                        break;
                }

                // Clauses are joined with " AND " only between items, so a single item produces no
                // separator.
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

        /// <summary>
        /// Writes a long as invariant digits, and any other value as an escaped, quoted string,
        /// with null becoming "".
        /// </summary>
        private static string ToIdLiteral(string value)
        {
            return long.TryParse(value, out var id)
                ? id.ToString(CultureInfo.InvariantCulture)
                : $"\"{ExpressionTextBuilder.EscapeStringForExpression(value ?? string.Empty)}\"";
        }
    }

    public static class HostListFilterExtensions
    {
        public static Expression<Func<HostCustomQueryResultItem, bool>> ToExpression(this HostListFilter filter)
        {
            return filter.ToSpecifications().ToExpression();
        }

        /// <summary>
        /// With neither a search term nor an access group, the empty specification is returned and
        /// nothing is filtered.
        /// </summary>
        public static FilterSpecification<HostCustomQueryResultItem> ToSpecifications(this HostListFilter filter)
        {
            FilterSpecification<HostCustomQueryResultItem> specifications = new EmptyFilterSpecification<HostCustomQueryResultItem>();

            if (!string.IsNullOrEmpty(filter.SearchTerm))
            {
                specifications = specifications.And(new HostListSearchTermFilterSpecification(filter.SearchTerm));
            }

            if (filter.FastFilters.TryGetValue(FilterElements.AccessGroup, out long groupId))
            {
                specifications = specifications.And(new HostListAccessGroupFilterSpecification(groupId));
            }

            return specifications;
        }
    }

    public sealed class HostListSearchTermFilterSpecification : FilterSpecification<HostCustomQueryResultItem>
    {
        private readonly string _searchTerm;

        public HostListSearchTermFilterSpecification(string searchTerm)
        {
            _searchTerm = searchTerm;
        }

        public override Expression<Func<HostCustomQueryResultItem, bool>> ToExpression()
        {
            // The term goes into LIKE unescaped, so % and _ inside it act as wildcards.
            var pattern = $"%{_searchTerm}%";
            return item =>
                (item.Name != null && EF.Functions.Like(item.Name, pattern))
                || (item.AccessGroup != null && EF.Functions.Like(item.AccessGroup.Name, pattern));
        }
    }

    public sealed class HostListAccessGroupFilterSpecification : FilterSpecification<HostCustomQueryResultItem>
    {
        private readonly long _accessGroupId;

        public HostListAccessGroupFilterSpecification(long accessGroupId)
        {
            _accessGroupId = accessGroupId;
        }

        public override Expression<Func<HostCustomQueryResultItem, bool>> ToExpression()
        {
            // Hosts without an access group are excluded whenever this specification is applied.
            return item => item.AccessGroup != null && item.AccessGroup.Id == _accessGroupId;
        }
    }

}
