/*
 * Turns a scheduler list filter's custom filter items into the text of one dynamic predicate,
 * joining with AND the clauses of the items that produce text. LockoutEnabled items are dropped,
 * and items whose field id fails IsPlainIdentifier are skipped. Each value type has its own clause
 * form: UTC-shifted date comparisons, id or name comparisons for lookup fields, text comparisons
 * that take null into account, Any over collections, and direct comparisons for booleans and
 * numbers. An item whose value fails its parse or number check adds nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Specifications.Tasks;

public static class SchedulerExpressionTextBuilder
{
    public static string GetCustomFilterString(SchedulerListFilter filter)
    {
        List<CustomFilterItem> filterItems = filter.CustomFilters.Where(w => w.FieldId != "LockoutEnabled").ToList();
        StringBuilder sb = new();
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
            if (!IsPlainIdentifier(filterItem.FieldId))
                continue;

            int startLength = sb.Length;
            switch (filterItem.ValueType)
            {
                case FilterValueTypes.DateTime:
                    if (DateTime.TryParse(filterItem.Value, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime dateResult))
                    {
                        // The parsed time, read with the invariant culture, is moved back by
                        // RuntimeContext.TimeZoneOffset hours and marked as UTC, e.g. 10:00 with
                        // an offset of 3 becomes 07:00 UTC, then written in round-trip o format.
                        // An unparsable value adds no clause.
                        DateTime val = DateTime.SpecifyKind(dateResult.AddHours(-RuntimeContext.TimeZoneOffset), DateTimeKind.Utc);
                        string dateVal = val.ToString("o");

                        if (filterItem.ConditionOperator == FilterConditions.On)
                        {
                            // With an offset of 3, an input of 00:00 gives a window from 21:00 to
                            // 21:00 the next day UTC. An input of 10:30 has a non-zero minute, so
                            // its window narrows to one second.
                            DateTime endVal = val.AddDays(1);

                            //Add one second only if the date is not set to midnight
                            if (val.Second != 0 || val.Minute != 0 || dateResult.Hour != 0)
                                endVal = val.AddSeconds(1);

                            string endValStr = endVal.ToString("o");

                            // The lower bound is inclusive and the upper bound exclusive, and both
                            // comparisons are joined with AND inside this one clause.
                            sb.Append($"{filterItem.FieldId} >= DateTime.Parse(\"{dateVal}\").ToUniversalTime() AND ");
                            sb.Append($"{filterItem.FieldId} < DateTime.Parse(\"{endValStr}\").ToUniversalTime()");
                        }
                        else if (filterItem.ConditionOperator == FilterConditions.After)
                        {
                            sb.Append($"{filterItem.FieldId} > DateTime.Parse(\"{dateVal}\").ToUniversalTime()");
                        }
                        else if (filterItem.ConditionOperator == FilterConditions.Before)
                        {
                            sb.Append($"{filterItem.FieldId} < DateTime.Parse(\"{dateVal}\").ToUniversalTime()");
                        }
                        else
                        {
                            sb.Append($"{filterItem.FieldId} {filterItem.ConditionOperator} DateTime.Parse(\"{dateVal}\").ToUniversalTime()");
                        }
                    }

                    break;
                case FilterValueTypes.SelectOrString:
                    if (filterItem.Value != null)
                    {
                        string value = ExpressionTextBuilder.EscapeStringForExpression(filterItem.Value);
                        // AccessGroup and ScheduleDefinition are addressed through their members,
                        // e.g. AccessGroup.Id and AccessGroup.Name; any other field F uses FId and
                        // FName.
                        string prefixFieldId = filterItem.FieldId;
                        if (filterItem.FieldId == "AccessGroup")
                        {
                            prefixFieldId = "AccessGroup.";
                        }
                        else if (filterItem.FieldId == "ScheduleDefinition")
                        {
                            prefixFieldId = "ScheduleDefinition.";
                        }

                        if (filterItem.ConditionOperator == FilterConditions.Equals)
                        {
                            // Equals compares ids written without quotes, so a non-numeric value
                            // adds no clause; e.g. AccessGroup with 7 gives (AccessGroup.Id !=
                            // null && AccessGroup.Id = 7).
                            if (IsNumber(filterItem.Value))
                                sb.Append($"({prefixFieldId}Id != null && {prefixFieldId}Id = {filterItem.Value})");
                        }
                        else if (filterItem.ConditionOperator == FilterConditions.NotEqual)
                        {
                            // NotEqual and DoesNotContain keep rows with no name; other operators
                            // are called by name as a method on the name member.
                            sb.Append($"({prefixFieldId}Name == null || {prefixFieldId}Name != \"{value}\")");
                        }
                        else if (filterItem.ConditionOperator == FilterConditions.DoesNotContain)
                        {
                            sb.Append($"({prefixFieldId}Name == null || !{prefixFieldId}Name.Contains(\"{value}\"))");
                        }
                        else
                        {
                            sb.Append($"({prefixFieldId}Name != null && {prefixFieldId}Name.{filterItem.ConditionOperator}(\"{value}\"))");
                        }
                    }

                    break;
                case FilterValueTypes.String:
                    if (filterItem.Value != null)
                    {
                        string value = ExpressionTextBuilder.EscapeStringForExpression(filterItem.Value);
                        // DoesNotContain and NotEqual also match null or empty fields. Other
                        // operators become a method call on the field, e.g. Equals with field Name
                        // and value a gives (Name != null && Name.Equals("a")).
                        if (filterItem.ConditionOperator == FilterConditions.DoesNotContain)
                        {
                            sb.Append($"(string.IsNullOrEmpty({filterItem.FieldId}) || !{filterItem.FieldId}.Contains(\"{value}\"))");
                        }
                        else if (filterItem.ConditionOperator == FilterConditions.NotEqual)
                        {
                            sb.Append($"(string.IsNullOrEmpty({filterItem.FieldId}) || {filterItem.FieldId} != \"{value}\")");
                        }
                        else
                        {
                            sb.Append($"({filterItem.FieldId} != null && {filterItem.FieldId}.{filterItem.ConditionOperator}(\"{value}\"))");
                        }
                    }

                    break;
                case FilterValueTypes.SelectOneOf:
                    // Agents are matched by id, so a non-numeric value adds no clause, e.g. 4
                    // gives Agents.Any(Id == 4). Other collections compare their elements
                    // directly, with numbers unquoted and text quoted after escaping.
                    if (filterItem.FieldId == "Agents")
                    {
                        if (IsNumber(filterItem.Value))
                            sb.Append($"{filterItem.FieldId}.Any(Id == {filterItem.Value})");
                    }
                    else if (filterItem.Value != null)
                    {
                        string tagValue = IsNumber(filterItem.Value) ? filterItem.Value : $"\"{ExpressionTextBuilder.EscapeStringForExpression(filterItem.Value)}\"";
                        sb.Append($"{filterItem.FieldId}.Any(it == {tagValue})");
                    }

                    break;
                case FilterValueTypes.Select:
                    // Only AccessGroup with a numeric value filters here, written as AccessGroupId
                    // = value; any other Select item adds nothing.
                    if (filterItem.FieldId == "AccessGroup" && IsNumber(filterItem.Value))
                    {
                        sb.Append($"{filterItem.FieldId}Id = {filterItem.Value}");
                    }

                    break;
                case FilterValueTypes.Boolean:
                    // Only true or false, in any letter case, is accepted and written in lower
                    // case; other text adds nothing.
                    if (bool.TryParse(filterItem.Value, out bool boolValue))
                        sb.Append($"{filterItem.FieldId} = {(boolValue ? "true" : "false")}");
                    break;
                case FilterValueTypes.Number:
                    // A null value is written as 0, so a Number item with no value compares the
                    // field with zero; non-numeric text adds nothing.
                    if (filterItem.Value == null || IsNumber(filterItem.Value))
                        sb.Append($"{filterItem.FieldId} = {filterItem.Value ?? "0"}");
                    break;
            }

            // AND goes before a clause only when earlier text exists and this item wrote
            // something, e.g. items giving A, then nothing, then B produce A AND B.
            if (startLength > 0 && sb.Length > startLength)
            {
                sb.Insert(startLength, " AND ");
            }
        }

        return sb.ToString();
    }

    /// <summary>
    /// Accepts digits with an optional leading sign within the long range, using the invariant
    /// culture; null, empty, decimal and space-padded values fail.
    /// </summary>
    private static bool IsNumber(string value) =>
        long.TryParse(value, System.Globalization.NumberStyles.AllowLeadingSign, System.Globalization.CultureInfo.InvariantCulture, out _);

    /// <summary>
    /// Requires a letter or underscore first, and only letters, digits and underscores after it, so
    /// a dotted path such as A.B is rejected.
    /// </summary>
    private static bool IsPlainIdentifier(string value) =>
        !string.IsNullOrEmpty(value) && (char.IsLetter(value[0]) || value[0] == '_') && value.All(c => char.IsLetterOrDigit(c) || c == '_');
}
