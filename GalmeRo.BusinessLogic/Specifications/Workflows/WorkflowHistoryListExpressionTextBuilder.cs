/*
 * Converts the custom filters of a workflow history list into one text predicate whose clauses are
 * joined with AND. Each filter is normalised first, with a period filter becoming a StartTime
 * lower bound. Its field id is then checked, and its value type picks the clause shape. Dates are
 * shifted from the runtime time zone to UTC, and strings are escaped before quoting. A filter that
 * yields no clause leaves no stray separator.
 */
namespace GalmeRo.BusinessLogic.Specifications.Workflows;

using System.Globalization;
using System.Text;

using Common;
using Master.Common;
using Common.Constants;
using Common.Enums;
using Common.Extensions;
using Common.Filters.Models.Filters;
using Common.Filters.Models.Filters.Workflows;
using Common.Models.Enums;

using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Core.Data.CustomQueries;

public static class WorkflowHistoryListExpressionTextBuilder
{
    public static string GetCustomFilterString(WorkflowHistoryListFilter filter, IDateTimeProvider dateTimeProvider)
    {
        // LockoutEnabled filters are dropped and never reach the output.
        var customFilters = filter.CustomFilters.Where(w => w.FieldId != "LockoutEnabled").ToList();
        var filterString = new StringBuilder();

        for (var index = 0; index < customFilters.Count; index++)
        {
            var item = customFilters[index];

            // The value must parse as a Period name or number; otherwise the item is handled as it
            // came.
            if (FilterElementsGroup.Periods.Any(p => p == item.FilterElement) &&
                Enum.TryParse(item.Value, out Period period))
            {
                var targetDate = PeriodTargetDateHelper.ToStartDate(period, dateTimeProvider);

                // The replacement always targets StartTime and carries no filter element. Its
                // invariant-culture value is parsed back below, where the time zone offset is
                // subtracted.
                item = new CustomFilterItem
                {
                    Value = targetDate.ToString(CultureInfo.InvariantCulture),
                    ConditionOperator = FilterConditions.GreaterOrEqual,
                    ValueType = FilterValueTypes.DateTime,
                    FieldId = nameof(WorkflowHistoryCustomQueryResultItem.StartTime),
                };
            }

            // Field ids go into the text unquoted, so items that fail this check add no clause.
            if (!ExpressionTextBuilder.IsPlainFieldId(item.FieldId))
                continue;

            var lengthBefore = filterString.Length;

            switch (item.ValueType)
            {
                case FilterValueTypes.DateTime:
                {
                    // A date that does not parse adds nothing.
                    if (DateTime.TryParse(item.Value, CultureInfo.InvariantCulture, DateTimeStyles.None, out var dateTime))
                    {
                        // The value is read as local to the runtime offset and moved to UTC. With
                        // offset 3, 00:00 becomes 21:00 the day before, and the round-trip format
                        // ends it with Z.
                        var utcDateTime = DateTime.SpecifyKind(dateTime.AddHours(-RuntimeContext.TimeZoneOffset), DateTimeKind.Utc);
                        var isoValue = utcDateTime.ToString("o");

                        if (item.ConditionOperator == FilterConditions.DateEqual)
                        {
                            // A midnight value selects the whole day, and any other time selects
                            // that exact second. The test mixes the UTC minute and second with the
                            // local hour: with offset 3, local 00:00 (UTC 21:00) gets a one-day
                            // window, while local 14:00 gets a one-second window.
                            var upperBound = utcDateTime.AddDays(1);

                            if (utcDateTime.Second != 0 || utcDateTime.Minute != 0 || dateTime.Hour != 0)
                            {
                                upperBound = utcDateTime.AddSeconds(1);
                            }

                            var isoUpperBound = upperBound.ToString("o");

                            filterString.Append(
                                $"{item.FieldId} >= DateTime.Parse(\"{isoValue}\").ToUniversalTime() AND ");
                            filterString.Append(
                                $"{item.FieldId} < DateTime.Parse(\"{isoUpperBound}\").ToUniversalTime()");
                        }
                        else if (item.ConditionOperator == FilterConditions.GreaterOrEqual)
                        {
                            filterString.Append(
                                $"{item.FieldId} > DateTime.Parse(\"{isoValue}\").ToUniversalTime()");
                        }
                        else if (item.ConditionOperator == FilterConditions.LessOrEqual)
                        {
                            filterString.Append(
                                $"{item.FieldId} < DateTime.Parse(\"{isoValue}\").ToUniversalTime()");
                        }
                        else
                        {
                            // Other operators are written as is between the field and the value.
                            filterString.Append(
                                $"{item.FieldId} {item.ConditionOperator} DateTime.Parse(\"{isoValue}\").ToUniversalTime()");
                        }
                    }

                    break;
                }

                case FilterValueTypes.Select:
                {
                    // Branches are tried in order, so a value that parses as an int takes this one
                    // whatever the field, AccessGroup included.
                    if (int.TryParse(item.Value, out _))
                    {
                        filterString.Append(item.FieldId + " = " + item.Value);
                    }
                    else if (item.FilterElement == FilterElements.ProcessStatus && item.Value == "NotActive")
                    {
                        filterString.Append(item.FieldId + "== null");
                    }
                    else if (item.FieldId == "AccessGroup")
                    {
                        // A non-numeric access group value adds nothing.
                        if (long.TryParse(item.Value, out var accessGroupId))
                        {
                            filterString.Append(
                                nameof(WorkflowHistoryCustomQueryResultItem.AccessGroupId)
                                + $" != null && {nameof(WorkflowHistoryCustomQueryResultItem.AccessGroupId)} = "
                                + accessGroupId);
                        }
                    }
                    else
                    {
                        // Any other value becomes an escaped, quoted string equality, and a null
                        // value compares with the empty string.
                        filterString.Append(item.FieldId + " = \"" + ExpressionTextBuilder.EscapeStringForExpression(item.Value ?? string.Empty) + "\"");
                    }

                    break;
                }

                case FilterValueTypes.SelectOrString:
                {
                    if (item.Value == null)
                        break;

                    var escapedValue = ExpressionTextBuilder.EscapeStringForExpression(item.Value);

                    // Equality needs a numeric id, tested on the Id-suffixed member: field X with
                    // value 5 gives (XId != null && XId = 5). A non-numeric value adds nothing.
                    if (item.ConditionOperator == FilterConditions.Equals)
                    {
                        if (long.TryParse(item.Value, out var nameId))
                        {
                            filterString.Append($"({item.FieldId}Id != null && {item.FieldId}Id = {nameId})");
                        }
                    }
                    else if (item.ConditionOperator == FilterConditions.NotEqual)
                    {
                        // NotEqual and DoesNotContain keep rows whose Name member is null.
                        filterString.Append($"({item.FieldId}Name == null || {item.FieldId}Name != \"{escapedValue}\")");
                    }
                    else if (item.ConditionOperator == FilterConditions.DoesNotContain)
                    {
                        filterString.Append($"({item.FieldId}Name == null || !{item.FieldId}Name.Contains(\"{escapedValue}\"))");
                    }
                    else
                    {
                        // Any other operator is called as a method on the non-null Name member.
                        filterString.Append($"({item.FieldId}Name != null && {item.FieldId}Name.{item.ConditionOperator}(\"{escapedValue}\"))");
                    }

                    break;
                }

                case FilterValueTypes.String:
                {
                    if (item.Value == null)
                    {
                        break;
                    }

                    var escapedValue = ExpressionTextBuilder.EscapeStringForExpression(item.Value);

                    // The negative operators treat a null or empty field as a match, and the rest
                    // call the operator as a method on a non-null field.
                    if (item.ConditionOperator == FilterConditions.DoesNotContain)
                    {
                        filterString.Append($"(string.IsNullOrEmpty({item.FieldId}) || !{item.FieldId}.Contains(\"{escapedValue}\"))");
                    }
                    else if (item.ConditionOperator == FilterConditions.NotEqual)
                    {
                        filterString.Append($"(string.IsNullOrEmpty({item.FieldId}) || {item.FieldId} != \"{escapedValue}\")");
                    }
                    else
                    {
                        filterString.Append($"({item.FieldId} != null && {item.FieldId}.{item.ConditionOperator}(\"{escapedValue}\"))");
                    }

                    break;
                }

                case FilterValueTypes.SelectOneOf:
                    // Only a numeric id yields a clause, which is true when any element of the
                    // collection has that id.
                    if (long.TryParse(item.Value, out var oneOfId))
                    {
                        filterString.Append(item.FieldId + ".Any(it.Id == " + oneOfId + ")");
                    }
                    break;
            }

            // The separator is added only when this filter produced a clause and an earlier one
            // exists.
            if (filterString.Length > lengthBefore && lengthBefore > 0)
                filterString.Insert(lengthBefore, " AND ");
        }

        // The result is empty when no filter produced a clause.
        return filterString.ToString();
    }
}
