/*
 * Builds the text of a filter expression for workflow lists from the filter's custom items, with
 * one clause per usable item joined by AND. LockoutEnabled items are dropped first. Each remaining
 * item becomes text according to its value type and condition operator, and string values go
 * through ExpressionTextBuilder.EscapeStringForExpression before they are quoted. Date values are
 * moved into UTC using the client's offset in hours. If the list is empty, or no item appends
 * anything, the result is an empty string.
 */
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using GalmeRo.Common.Constants;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Filters.Workflows;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Workflows.Contracts.Models;

namespace GalmeRo.BusinessLogic.Specifications.Workflows;

public static class WorkflowListExpressionTextBuilder
{
    public static string GetCustomFilterString(WorkflowListFilter filter, int clientTimeZoneOffset)
    {
        var filtersSection = filter.CustomFilters;

        var clientFilters = filtersSection.Where(w => w.FieldId != "LockoutEnabled").ToList();

        var filterString = new StringBuilder();

        for (var i = 0; i < clientFilters.Count; i++)
        {
            var item = clientFilters[i];
            // The builder's length before this item is kept, so the end of the loop can tell
            // whether the item appended anything and where a joining AND must go.
            var clauseStart = filterString.Length;
            // FieldId is checked with IsValidFieldId only for value types other than
            // SelectOrString and SelectOneOf. Items of those two types are built without the
            // check.
            if (item.ValueType != FilterValueTypes.SelectOrString && item.ValueType != FilterValueTypes.SelectOneOf && !IsValidFieldId(item.FieldId))
            {
                continue;
            }

            switch (item.ValueType)
            {
                case FilterValueTypes.Select:
                    // A value that parses as an int is written unquoted, so field Status with
                    // value 2 gives Status = 2.
                    if (int.TryParse(item.Value, out var intValue))
                    {
                        filterString.Append(item.FieldId + " = " + item.Value);
                    }
                    else if (item.FilterElement == FilterElements.ProcessStatus && item.Value == "NotActive")
                    {
                        // For ProcessStatus, the value NotActive becomes a null test on the field.
                        // Any other non-int value is escaped and quoted, and a null value becomes
                        // an empty quoted string.
                        filterString.Append(item.FieldId + "== null");
                    }
                    else
                    {
                        filterString.Append(item.FieldId + " = \"" + ExpressionTextBuilder.EscapeStringForExpression(item.Value ?? string.Empty) + "\"");
                    }
                    break;
                case FilterValueTypes.SelectOrString:
                    if (item.Value != null)
                    {
                        var escapedValue = ExpressionTextBuilder.EscapeStringForExpression(item.Value);
                        var itemFieldId = string.Empty;
                        if (item.ConditionOperator == FilterConditions.Equals)
                        {
                            // Equals compares the Id member, with the not-null test placed first.
                            // A value that parses as a long goes in unquoted, and any other value
                            // goes in as escaped, quoted text.
                            var idValue = long.TryParse(item.Value, out _) ? item.Value : "\"" + escapedValue + "\"";
                            filterString.Append($"({itemFieldId}Id != null" + " && " + $"{itemFieldId}Id = {idValue})");
                        }
                        else if (item.ConditionOperator == FilterConditions.NotEqual)
                        {
                            // NotEqual and DoesNotContain let a null Name match. The last branch
                            // requires a non-null Name and calls the operator's text as a method
                            // on it.
                            filterString.Append($"({itemFieldId}Name == null" + " || " + $"{itemFieldId}Name != \"{escapedValue}\")");
                        }
                        else if (item.ConditionOperator == FilterConditions.DoesNotContain)
                        {
                            filterString.Append($"({itemFieldId}Name == null" + " || " + $"!{itemFieldId}Name.Contains(\"{escapedValue}\"))");
                        }
                        else
                        {
                            filterString.Append($"({itemFieldId}Name != null" + " && " + $"{itemFieldId}Name.{item.ConditionOperator}(\"{escapedValue}\"))");
                        }
                    }
                    break;
                case FilterValueTypes.DateTime:
                    if (DateTime.TryParse(item.Value, CultureInfo.InvariantCulture, DateTimeStyles.None, out var dateTimeValue))
                    {
                        // The parsed time is moved from client time to UTC by subtracting the
                        // offset in hours, marked Utc, and written in round-trip form. With offset
                        // 3, a value of 10:00 becomes 07:00Z.
                        var dateTime = DateTime.SpecifyKind(dateTimeValue.AddHours(-clientTimeZoneOffset), DateTimeKind.Utc);
                        var dateTimeString = dateTime.ToString("o");
                        if (item.ConditionOperator == FilterConditions.Between)
                        {
                            // Between builds a half-open range that starts at the value. A
                            // midnight value (zero seconds and minutes, and hour zero before the
                            // shift) spans a whole day, and any other value spans one second. With
                            // offset 2, a midnight value runs from 22:00 UTC to 22:00 UTC one day
                            // later.
                            var endOfTheDay = dateTime.AddDays(1);
                            if (dateTime.Second != 0 || dateTime.Minute != 0 || dateTimeValue.Hour != 0)
                            {
                                endOfTheDay = dateTime.AddSeconds(1);
                            }

                            var endDateTimeString = endOfTheDay.ToString("o");
                            filterString.Append($"{item.FieldId} >= DateTime.Parse(\"{dateTimeString}\").ToUniversalTime() AND ");
                            filterString.Append($"{item.FieldId} < DateTime.Parse(\"{endDateTimeString}\").ToUniversalTime()");
                        }
                        else if (item.ConditionOperator == FilterConditions.GreaterThan)
                        {
                            filterString.Append($"{item.FieldId} > DateTime.Parse(\"{dateTimeString}\").ToUniversalTime()");
                        }
                        else if (item.ConditionOperator == FilterConditions.LessThan)
                        {
                            filterString.Append($"{item.FieldId} < DateTime.Parse(\"{dateTimeString}\").ToUniversalTime()");
                        }
                        else
                        {
                            filterString.Append($"{item.FieldId} {item.ConditionOperator} DateTime.Parse(\"{dateTimeString}\").ToUniversalTime()");
                        }
                    }
                    break;
                case FilterValueTypes.String:
                    if (item.Value != null)
                    {
                        var escapedValue = ExpressionTextBuilder.EscapeStringForExpression(item.Value);
                        if (item.ConditionOperator == FilterConditions.DoesNotContain)
                        {
                            // DoesNotContain and NotEqual also accept null or empty fields. Any
                            // other operator needs a non-null field and is called as a method
                            // named by the operator's text.
                            filterString.Append($"(string.IsNullOrEmpty({item.FieldId})" + " || " + $"!{item.FieldId}.Contains(\"{escapedValue}\"))");
                        }
                        else if (item.ConditionOperator == FilterConditions.NotEqual)
                        {
                            filterString.Append($"(string.IsNullOrEmpty({item.FieldId})" + " || " + $"{item.FieldId} != \"{escapedValue}\")");
                        }
                        else
                        {
                            filterString.Append($"({item.FieldId} != null" + " && " + $"{item.FieldId}.{item.ConditionOperator}(\"{escapedValue}\"))");
                        }
                    }
                    break;
                case FilterValueTypes.SelectOneOf:
                    // SelectOneOf appends an always-true clause, so the item joins the AND chain
                    // without restricting any rows.
                    filterString.Append($"(true = true)");
                    break;
            }

            // AND is inserted before the new clause only when this item appended text and an
            // earlier clause exists. For example, A = 1 followed by B = 2 gives A = 1 AND B = 2,
            // and items that append nothing leave no stray AND.
            if (filterString.Length > clauseStart && clauseStart > 0)
            {
                filterString.Insert(clauseStart, " AND ");
            }
        }

        return filterString.ToString();
    }

    private static bool IsValidFieldId(string fieldId)
    {
        // Accepts one identifier, or a dot-separated path of identifiers, each starting with a
        // letter or underscore. AccessGroup.Name passes, while null, 1Name and Name; fail.
        return fieldId != null && Regex.IsMatch(fieldId, @"^[A-Za-z_][A-Za-z0-9_]*(\.[A-Za-z_][A-Za-z0-9_]*)*$");
    }
}
