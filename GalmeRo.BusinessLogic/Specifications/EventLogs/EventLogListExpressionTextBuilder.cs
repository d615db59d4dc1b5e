/*
 * Turns an event log list filter's custom filter items into the text of one dynamic predicate,
 * with one clause per item joined by AND. Items whose field id fails
 * ExpressionTextBuilder.IsPlainFieldId are dropped first, and items that yield no text add
 * nothing. A Select item is compared as an enum when its filter element names an enum type, and
 * otherwise as a reference id.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Enums;
using GalmeRo.EventHandling.Abstractions.Enums;

namespace GalmeRo.BusinessLogic.Specifications.EventLogs;

public static class EventLogListExpressionTextBuilder
{
    public static string GetCustomFilterString(EventLogListFilter filter)
    {
        List<CustomFilterItem> filterItems = filter.CustomFilters.Where(w => ExpressionTextBuilder.IsPlainFieldId(w.FieldId)).ToList();
        StringBuilder sb = new();
        // Names of the enum types declared in EventStatus's namespace and assembly; a Select item
        // whose FilterElement name is in this list has its value compared as an enum.
        List<string> enumTypes = typeof(EventStatus)
            .Assembly
            .GetTypes()
            .Where(x => x.IsEnum && x.Namespace == typeof(EventStatus).Namespace)
            .Select(x => x.Name)
            .ToList();

        for (int i = 0; i < filterItems.Count; i++)
        {
            CustomFilterItem filterItem = filterItems[i];
            // Records where this item's clause starts, so the joining step below can tell whether
            // the item wrote anything.
            int clauseStart = sb.Length;
            switch (filterItem.ValueType)
            {
                case FilterValueTypes.String:
                    if (filterItem.Value != null)
                    {
                        string textValue = ExpressionTextBuilder.EscapeStringForExpression(filterItem.Value);
                        // DoesNotContain and NotEqual also match rows whose field is null or
                        // empty. Any other operator is used as a method name on the field, e.g.
                        // Equals with field Error and value abc gives (Error != null &&
                        // Error.Equals("abc")).
                        if (filterItem.ConditionOperator == FilterConditions.DoesNotContain)
                        {
                            sb.Append($"(string.IsNullOrEmpty({filterItem.FieldId}) || !{filterItem.FieldId}.Contains(\"{textValue}\"))");
                        }
                        else if (filterItem.ConditionOperator == FilterConditions.NotEqual)
                        {
                            sb.Append($"(string.IsNullOrEmpty({filterItem.FieldId}) || {filterItem.FieldId} != \"{textValue}\")");
                        }
                        else
                        {
                            sb.Append($"({filterItem.FieldId} != null && {filterItem.FieldId}.{filterItem.ConditionOperator}(\"{textValue}\"))");
                        }
                    }

                    break;
                case FilterValueTypes.Select:
                    if (filterItem.FilterElement.HasValue)
                    {
                        if (enumTypes.Contains(filterItem.FilterElement.ToString()))
                        {
                            if (int.TryParse(filterItem.Value, out int value))
                            {
                                sb.Append($"{filterItem.FieldId} = {filterItem.Value}");
                            }
                            else
                            {
                                string enumValue = ExpressionTextBuilder.EscapeStringForExpression(filterItem.Value ?? string.Empty);
                                sb.Append($"{filterItem.FieldId} = \"{enumValue}\"");
                            }

                            break;
                        }
                    }

                    // A non-enum Select value must parse as a long to become an Id comparison;
                    // otherwise the item adds no clause.
                    if (long.TryParse(filterItem.Value, out long refId))
                    {
                        sb.Append($"{filterItem.FieldId}.Id != null && {filterItem.FieldId}.Id = {refId}");
                    }
                    break;
            }

            // AND goes in front of a clause only when this item wrote text and earlier text
            // exists, e.g. items giving A, then nothing, then B produce A AND B.
            if (sb.Length > clauseStart && clauseStart > 0)
            {
                sb.Insert(clauseStart, " AND ");
            }
        }

        return sb.ToString();
    }
}
