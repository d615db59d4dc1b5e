/*
 * Turns a dependency version list filter's custom filter items into the text of one dynamic
 * predicate joined by AND. LockoutEnabled items, and items whose field id fails
 * ExpressionTextBuilder.IsPlainFieldId, are dropped first. Only Select items filter anything;
 * every other value type adds the always-true clause (true = true), so each item that is kept
 * contributes exactly one clause.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Specifications.Tasks;

public static class DependencyVersionListExpressionTextBuilder
{
    public static string GetCustomFilterString(DependencyVersionListFilter filter, int clientTimeZoneOffset)
    {
        List<CustomFilterItem> filterItems = filter.CustomFilters.Where(w => w.FieldId != "LockoutEnabled" && ExpressionTextBuilder.IsPlainFieldId(w.FieldId)).ToList();
        StringBuilder sb = new();
        // Names of the enum types in AgentAction's namespace and assembly; a Select item whose
        // FilterElement name is among them has its value compared as an enum.
        List<string> enumTypes = typeof(AgentAction)
                                     .Assembly
                                     .GetTypes()
                                     .Where(x => x.IsEnum && x.Namespace == typeof(AgentAction).Namespace)
                                     .Select(x => x.Name)
                                     .ToList() ??
                                 [];

        for (int i = 0; i < filterItems.Count; i++)
        {
            CustomFilterItem filterItem = filterItems[i];
            switch (filterItem.ValueType)
            {
                case FilterValueTypes.Select:
                    if (filterItem.FilterElement.HasValue)
                    {
                        if (enumTypes.Contains(filterItem.FilterElement.ToString()))
                        {
                            // Numeric values are written as they are. For Status, NotActive
                            // becomes a null check on the field, and other text values are quoted
                            // after EscapeStringLiteral.
                            if (int.TryParse(filterItem.Value, out int value))
                            {
                                sb.Append($"{filterItem.FieldId} = {filterItem.Value}");
                            }
                            else if (filterItem.FilterElement == FilterElements.Status)
                            {
                                switch (filterItem.Value)
                                {
                                    case "NotActive":
                                        sb.Append($"{filterItem.FieldId}== null");
                                        break;
                                    default:
                                        sb.Append($"{filterItem.FieldId} = \"{EscapeStringLiteral(filterItem.Value)}\"");
                                        break;
                                }
                            }
                            else
                            {
                                sb.Append($"{filterItem.FieldId} = \"{EscapeStringLiteral(filterItem.Value)}\"");
                            }

                            break;
                        }
                    }

                    // A non-enum Select value becomes an Id comparison when it parses as a long;
                    // otherwise the always-false (true = false) makes the whole AND-joined
                    // predicate match nothing.
                    if (long.TryParse(filterItem.Value, out long refId))
                    {
                        sb.Append($"{filterItem.FieldId}.Id != null && {filterItem.FieldId}.Id = {refId}");
                    }
                    else
                    {
                        sb.Append("(true = false)");
                    }
                    break;
                case FilterValueTypes.String:
                case FilterValueTypes.SelectOrString:
                case FilterValueTypes.SelectOneOf:
                default:
                    sb.Append("(true = true)"); // Dependency does not have filters for these types, ignore filter
                    break;
            }

            // Because every item appends a clause, AND is written after each item except the last,
            // e.g. three items give A AND B AND C.
            if (i < filterItems.Count - 1)
            {
                sb.Append(" AND ");
            }
        }

        return sb.ToString();
    }

    /// <summary>
    /// Doubles backslashes and escapes double quotes so the value stays inside its quoted literal;
    /// a null value stays null and is written as empty text.
    /// </summary>
    private static string EscapeStringLiteral(string value)
    {
        return value?.Replace("\\", "\\\\").Replace("\"", "\\\"");
    }
}
