/*
 * Builds filter expression text for workflow log lists from the filter's custom items, with one
 * clause per usable item joined by AND. Period items are first rewritten into a lower bound on
 * StartTime. Every item's FieldId must then pass ExpressionTextBuilder.IsPlainFieldId, and each
 * remaining item becomes text according to its value type and condition operator. Dates are moved
 * into UTC by RuntimeContext.TimeZoneOffset, and string values are escaped before they are quoted.
 */
using System.Globalization;
using System.Text;
using Master.Common;
using GalmeRo.Common.Constants;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Filters.Workflows;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Workflows.Contracts.Models;

namespace GalmeRo.BusinessLogic.Specifications.Workflows;

public static class WorkflowLogListExpressionTextBuilder
{
    public static string GetCustomFilterString(WorkflowLogListFilter filter, IDateTimeProvider dateTimeProvider)
    {
        var filtersSection = filter.CustomFilters;

        // Items with FieldId LockoutEnabled are dropped before any clause is built.
        var clientFilters = filtersSection.Where(w => w.FieldId != "LockoutEnabled").ToList();

        var filterString = new StringBuilder();

        for (var i = 0; i < clientFilters.Count; i++)
        {
            var item = clientFilters[i];
            // The length before this item is used at the end of the loop to place a joining AND.
            var clauseStart = filterString.Length;

            // A period item whose value parses as a Period is replaced by a DateTime item that
            // asks for StartTime greater than the period's start date. The start date is taken
            // with offset 0 here, so the offset is applied only once, in the DateTime branch
            // below.
            if (FilterElementsGroup.Periods.Any(p => p == item.FilterElement) && Enum.TryParse<Period>(item.Value, out var period))
            {
                var periodDate = PeriodTargetDateHelper.ToStartDate(period, dateTimeProvider, 0);
                item = new CustomFilterItem
                {
                    Value = periodDate.ToString(CultureInfo.InvariantCulture),
                    ConditionOperator = FilterConditions.GreaterThan,
                    ValueType = FilterValueTypes.DateTime,
                    FieldId = "StartTime",
                };
            }

            // Every value type, including the rewritten period item, must pass this check. An item
            // that fails is skipped without output.
            if (!ExpressionTextBuilder.IsPlainFieldId(item.FieldId))
            {
                continue;
            }

            switch (item.ValueType)
            {
                case FilterValueTypes.DateTime:
                    if (DateTime.TryParse(item.Value, CultureInfo.InvariantCulture, DateTimeStyles.None, out var dateTimeValue))
                    {
                        // The value is moved to UTC by subtracting RuntimeContext.TimeZoneOffset
                        // hours and marked Utc, so with offset 3, 10:00 becomes 07:00Z.
                        var dateTime = DateTime.SpecifyKind(dateTimeValue.AddHours(-RuntimeContext.TimeZoneOffset), DateTimeKind.Utc);
                        var dateTimeString = dateTime.ToString("o");
                        // Between gives a half-open range from the value. It spans a whole day for
                        // a midnight value (zero seconds and minutes, and hour zero before the
                        // shift), and one second for any other value.
                        if (item.ConditionOperator == FilterConditions.Between)
                        {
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
                case FilterValueTypes.Select:
                    // An int value is written unquoted, for example Status = 2. For ProcessStatus,
                    // the value NotActive becomes a null test on the field.
                    if (int.TryParse(item.Value, out var intValue))
                    {
                        filterString.Append(item.FieldId + " = " + item.Value);
                    }
                    else if (item.FilterElement == FilterElements.ProcessStatus && item.Value == "NotActive")
                    {
                        filterString.Append(item.FieldId + "== null");
                    }
                    else if (item.FieldId == "AccessGroup")
                    {
                        // An AccessGroup field is compared through AccessGroupId, but only when
                        // the value parses as a long. Otherwise nothing is appended and the item
                        // drops out.
                        if (long.TryParse(item.Value, out var accessGroupId))
                        {
                            filterString.Append("AccessGroupId != null && AccessGroupId = " + accessGroupId);
                        }
                    }
                    else
                    {
                        // Any other value is escaped and quoted, and a null value becomes an empty
                        // quoted string.
                        filterString.Append(item.FieldId + " = \"" + ExpressionTextBuilder.EscapeStringForExpression(item.Value ?? string.Empty) + "\"");
                    }
                    break;
                case FilterValueTypes.SelectOrString:
                    // UserId maps to the prefix User, so the clause uses the UserId and UserName
                    // members. Any other field uses its own name as the prefix of Id and Name.
                    var itemFieldId = item.FieldId == "UserId" ? "User" : item.FieldId;
                    if (item.Value != null)
                    {
                        var escapedValue = ExpressionTextBuilder.EscapeStringForExpression(item.Value);
                        if (item.ConditionOperator == FilterConditions.Equals)
                        {
                            if (item.FieldId == "UserId")
                            {
                                // Within this branch the user id is compared as quoted text, even
                                // when it looks numeric.
                                filterString.Append($"({itemFieldId}Id != null" + " && " + $"{itemFieldId}Id = \"{escapedValue}\")");
                            }
                            else
                            {
                                // A long value goes in unquoted and anything else goes in quoted,
                                // so value 15 ends in Id = 15 while value abc ends in Id = "abc".
                                var idValue = long.TryParse(item.Value, out _) ? item.Value : "\"" + escapedValue + "\"";
                                filterString.Append($"({itemFieldId}Id != null" + " && " + $"{itemFieldId}Id = {idValue})");
                            }
                        }
                        else if (item.ConditionOperator == FilterConditions.NotEqual)
                        {
                            // NotEqual and DoesNotContain let a null Name match. The last branch
                            // needs a non-null Name and calls the operator's text as a method on
                            // it.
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
                    // A long value tests whether the collection named by FieldId has an element
                    // with that Id; value 4 gives the field name followed by .Any(it.Id == 4). A
                    // non-numeric value appends nothing.
                    if (long.TryParse(item.Value, out var oneOfId))
                    {
                        filterString.Append($"{item.FieldId}.Any(it.Id == {oneOfId})");
                    }
                    break;
            }

            // AND goes in front of this item's clause only when the item appended text and earlier
            // text exists. The first clause and any skipped item add no AND.
            if (filterString.Length > clauseStart && clauseStart > 0)
            {
                filterString.Insert(clauseStart, " AND ");
            }
        }

        return filterString.ToString();
    }
}
