/*
 * Builds filters for the host facade list in two forms. HostFacadeListExpressionTextBuilder writes
 * custom filter items as predicate text, one clause per item joined with " AND ". Name or id
 * lookups go through a navigation member, numbers are compared directly, and agent membership is
 * tested with Any. HostFacadeListFilterExtensions composes typed specifications from the search
 * term and the access group fast filter. The search specification matches either the host name or
 * the group name, and the group specification matches by group id.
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
    public static class HostFacadeListExpressionTextBuilder
    {
        /// <summary>
        /// Only identifier segments joined by dots pass, such as "AccessGroup" or "Host.Name", so
        /// field ids are kept to plain member paths before they are placed into the text.
        /// </summary>
        private static readonly Regex MemberPathPattern =
            new Regex(@"^[A-Za-z_][A-Za-z0-9_]*(\.[A-Za-z_][A-Za-z0-9_]*)*$", RegexOptions.CultureInvariant);

        public static string GetCustomFilterString(HostFacadeListFilter filter)
        {
            // LockoutEnabled is always dropped, and so is any field id that fails the path check,
            // any SelectOrString or String filter whose value is null, and any other value type.
            // Because these are removed before the loop, the AND separators only go between
            // clauses that remain.
            var filterItems = filter.CustomFilters.Where(w => w.FieldId != "LockoutEnabled" && IsMemberPath(w.FieldId)
                && (w.ValueType is FilterValueTypes.Number or FilterValueTypes.SelectOneOf
                    || (w.ValueType is FilterValueTypes.SelectOrString or FilterValueTypes.String && w.Value != null))).ToList();
            var filterBuilder = new StringBuilder();

            for (var i = 0; i < filterItems.Count; i++)
            {
                var filterItem = filterItems[i];
                
                switch (filterItem.ValueType)
                {
                    // Here FieldId names a navigation member: an Equals condition compares its Id,
                    // and every other operator compares its Name.
                    case FilterValueTypes.SelectOrString:
                        if (filterItem.Value != null)
                        {
                            var value = ExpressionTextBuilder.EscapeStringForExpression(filterItem.Value);
                            var idField = filterItem.FieldId + ".Id";
                            var nameField = filterItem.FieldId + ".Name";
                            
                            if (filterItem.ConditionOperator == FilterConditions.Equals)
                            {
                                // For example, FieldId "AccessGroup" with Value "42" gives
                                // (AccessGroup.Id != null && AccessGroup.Id = 42); a non-numeric
                                // value is compared as a quoted string.
                                filterBuilder.Append($"({idField} != null && {idField} = {ToIdLiteral(filterItem.Value)})");
                            }
                            else if (filterItem.ConditionOperator == FilterConditions.NotEqual)
                            {
                                // Both sides are lowercased, so the comparison ignores case, and a
                                // row with no name counts as not equal.
                                filterBuilder.Append($"({nameField} == null || {nameField}.ToLower() != \"{value}\".ToLower())");
                            }
                            else if (filterItem.ConditionOperator == FilterConditions.DoesNotContain)
                            {
                                filterBuilder.Append($"({nameField} == null || !{nameField}.ToLower().Contains(\"{value}\".ToLower()))");
                            }
                            else
                            {
                                // The operator's enum name becomes the method name called on the
                                // lowercased name, with the lowercased value as its argument.
                                filterBuilder.Append($"({nameField} != null && {nameField}.ToLower().{filterItem.ConditionOperator}(\"{value}\".ToLower()))");
                            }
                        }

                        break;
                    case FilterValueTypes.String:
                        // A null value writes nothing; such items are removed before the loop, so
                        // no AND separator is added for them.
                        if (filterItem.Value != null)
                        {
                            var value = ExpressionTextBuilder.EscapeStringForExpression(filterItem.Value);
                            if (filterItem.ConditionOperator == FilterConditions.DoesNotContain)
                            {
                                // As with names, a null or empty field satisfies the negative
                                // conditions, while the positive form requires a non-null field.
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
                        // The value is written raw only if it parses as int: "5" gives Port = 5,
                        // but "5000000000" overflows int and is written quoted as "5000000000".
                        if (int.TryParse(filterItem.Value, out _))
                        {
                            filterBuilder.Append($"{filterItem.FieldId} = {filterItem.Value}");

                        }
                        else
                        {
                            // A null value becomes an empty quoted string instead of failing in
                            // the escape call.
                            filterBuilder.Append($"{filterItem.FieldId} = \"{ExpressionTextBuilder.EscapeStringForExpression(filterItem.Value ?? string.Empty)}\"");
                        }

                        break;
                    case FilterValueTypes.SelectOneOf:
                        // Only the Agents collection is given a real test, which keeps rows with
                        // at least one agent whose Id matches; any other SelectOneOf field writes
                        // an always-true clause.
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

                // Items were filtered before the loop and each one writes a clause, so separators
                // never double up or trail.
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
        /// The value is written as a bare number if it parses as long, formatted with the invariant
        /// culture: "-7" gives -7, "7a" gives "7a" quoted, and null gives "".
        /// </summary>
        private static string ToIdLiteral(string value)
        {
            return long.TryParse(value, out var id)
                ? id.ToString(CultureInfo.InvariantCulture)
                : $"\"{ExpressionTextBuilder.EscapeStringForExpression(value ?? string.Empty)}\"";
        }
    }

    public static class HostFacadeListFilterExtensions
    {
        public static Expression<Func<HostFacadeCustomQueryResultItem, bool>> ToExpression(this HostFacadeListFilter filter)
        {
            return filter.ToSpecifications().ToExpression();
        }

        /// <summary>
        /// Search term and access group are independent criteria; when both are present they are
        /// ANDed together.
        /// </summary>
        public static FilterSpecification<HostFacadeCustomQueryResultItem> ToSpecifications(this HostFacadeListFilter filter)
        {
            FilterSpecification<HostFacadeCustomQueryResultItem> specifications = new EmptyFilterSpecification<HostFacadeCustomQueryResultItem>();

            if (!string.IsNullOrEmpty(filter.SearchTerm))
            {
                specifications = specifications.And(new HostFacadeListSearchTermFilterSpecification(filter.SearchTerm));
            }

            if (filter.FastFilters.TryGetValue(FilterElements.AccessGroup, out long groupId))
            {
                specifications = specifications.And(new HostFacadeListGroupFilterSpecification(groupId));
            }

            return specifications;
        }
    }

    public sealed class HostFacadeListSearchTermFilterSpecification : FilterSpecification<HostFacadeCustomQueryResultItem>
    {
        private readonly string _searchTerm;

        public HostFacadeListSearchTermFilterSpecification(string searchTerm)
        {
            _searchTerm = searchTerm;
        }

        /// <summary>
        /// Matches on the host name or the access group name; rows with no access group can match
        /// only through the host name.
        /// </summary>
        public override Expression<Func<HostFacadeCustomQueryResultItem, bool>> ToExpression()
        {
            var pattern = $"%{_searchTerm}%";
            return item =>
                    (item.Host.Name != null && EF.Functions.Like(item.Host.Name, pattern))
                    || (item.AccessGroup != null && EF.Functions.Like(item.AccessGroup.Name, pattern));
        }
    }

    public sealed class HostFacadeListGroupFilterSpecification : FilterSpecification<HostFacadeCustomQueryResultItem>
    {
        private readonly long _accessGroupId;

        public HostFacadeListGroupFilterSpecification(long groupId)
        {
            _accessGroupId = groupId;
        }

        public override Expression<Func<HostFacadeCustomQueryResultItem, bool>> ToExpression()
        {
            // Rows with no access group never match, whatever id is requested.
            return item => item.AccessGroup != null && item.AccessGroup.Id == _accessGroupId;
        }
    }

}
