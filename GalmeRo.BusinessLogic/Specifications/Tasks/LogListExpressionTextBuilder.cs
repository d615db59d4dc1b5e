/*
 * Builds predicate text for the work-item log list from the filter's CustomFilters rows, in a
 * string expression syntax where each row becomes one clause. Each row's FieldId is checked as a
 * dotted identifier path before it is spliced into the text. String values pass through
 * ExpressionTextBuilder.EscapeStringForExpression, and id-like values pass through FormatIdValue.
 * A Period row is first rewritten into a "greater than" DateTime row. Dates are shifted by
 * clientTimeZoneOffset hours and written in round-trip form, and clauses are joined with AND in
 * row order.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using Master.Common;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Specifications.Tasks;

public static class LogListExpressionTextBuilder
{
    public static string GetCustomFilterString(WorkItemLogListFilter filter, IDateTimeProvider dateTimeProvider, int clientTimeZoneOffset)
    {
        var sb = new StringBuilder();
        // Collects the names of enum types in LogLevel's namespace, taken from the assembly that
        // defines AgentAction. A Select row whose FilterElement name is in this list is compared
        // as an enum value, not as an entity id. The reflection scan runs on every call.
        var logsEnumTypes = typeof(AgentAction).Assembly.GetTypes().Where(x => x.IsEnum && x.Namespace == typeof(LogLevel).Namespace).Select(x => x.Name).ToList();
        for (var i = 0; i < filter.CustomFilters.Count; i++)
        {
            var customFilter = filter.CustomFilters[i];
            // Marks where this row's text starts, so the AND below can be inserted there and an
            // empty row can be detected.
            var rowStart = sb.Length;
            // The Value of a Period row holds a Period name. When it parses, the row is replaced
            // by a DateTime "greater than" row on the start date from PeriodTargetDateHelper. When
            // it does not parse, the original row continues unchanged.
            if (customFilter.FilterElement == FilterElements.Period)
            {
                var enumIsParsed = Enum.TryParse(customFilter.Value, out Period selectedPeriod);
                if (enumIsParsed)
                {
                    var dateFrom = PeriodTargetDateHelper.ToStartDate(selectedPeriod, dateTimeProvider);
                    // The list name "logs" (compared after ToLower) filters on Time; any other
                    // list name filters on StartTime.
                    var time = filter.ListName.ToLower() == "logs" ? "Time" : "StartTime";
                    customFilter = new CustomFilterItem
                    {
                        Value = dateFrom.ToString(CultureInfo.InvariantCulture),
                        ConditionOperator = FilterConditions.GreaterThan,
                        ValueType = FilterValueTypes.DateTime,
                        FieldId = time
                    };
                }
            }

            // Runs after the Period rewrite, so a substituted FieldId is checked too. An invalid
            // path throws ArgumentException, and no string is returned for any row.
            EnsureMemberPath(customFilter.FieldId);

            switch (customFilter.ValueType)
            {
                case FilterValueTypes.DateTime:
                    // A date that does not parse adds nothing for this row, and no AND is added
                    // for it below.
                    if (DateTime.TryParse(customFilter.Value, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                    {
                        // Subtracts clientTimeZoneOffset hours and marks the result as UTC; for
                        // example, 10:00 with an offset of 3 becomes 07:00.
                        var localDate = DateTime.SpecifyKind(date.AddHours(-clientTimeZoneOffset), DateTimeKind.Utc);
                        // The round-trip "o" format keeps full precision and the UTC marker, so
                        // DateTime.Parse in the expression reads back the same instant.
                        var localDateStr = localDate.ToString("o");

                        // DateEqual becomes a half-open range [localDate, nextDate). For example,
                        // 00:00 with an offset of 3 gives 21:00 on the previous day through 21:00
                        // on the input's day, which is a whole day.
                        if (customFilter.ConditionOperator == FilterConditions.DateEqual)
                        {
                            var nextDate = localDate.AddDays(1);
                            // When the shifted seconds or minutes, or the hour of the unshifted
                            // input, are non-zero, the range narrows to one second, matching that
                            // exact instant.
                            if (localDate.Second != 0 ||
                                localDate.Minute != 0 ||
                                date.Hour != 0)
                            {
                                nextDate = localDate.AddSeconds(1);
                            }

                            var nextDateStr = nextDate.ToString("o");

                            sb.Append($"{customFilter.FieldId} >= DateTime.Parse(\"{localDateStr}\").ToUniversalTime() AND ");
                            sb.Append($"{customFilter.FieldId} < DateTime.Parse(\"{nextDateStr}\").ToUniversalTime()");
                        }
                        else if (customFilter.ConditionOperator == FilterConditions.GreaterThan)
                        {
                            sb.Append($"{customFilter.FieldId} > DateTime.Parse(\"{localDateStr}\").ToUniversalTime()");
                        }
                        else if (customFilter.ConditionOperator == FilterConditions.LessThan)
                        {
                            sb.Append($"{customFilter.FieldId} < DateTime.Parse(\"{localDateStr}\").ToUniversalTime()");
                        }
                        else
                        {
                            // Any other operator's text is placed as it is between the field and
                            // the date.
                            sb.Append(
                                $"{customFilter.FieldId} {customFilter.ConditionOperator} DateTime.Parse(\"{localDateStr}\").ToUniversalTime()");
                        }
                    }

                    break;

                case FilterValueTypes.Select:
                {
                    // FilterElement is compared by its name against the enum type names collected
                    // above.
                    if (customFilter.FilterElement is not null && logsEnumTypes.Contains(customFilter.FilterElement.ToString()))
                    {
                        // Numeric text is written bare; any other value is quoted and escaped as
                        // an enum member name.
                        if (int.TryParse(customFilter.Value, out var value))
                        {
                            sb.Append(customFilter.FieldId + " = " + customFilter.Value);
                        }
                        else
                        {
                            sb.Append(customFilter.FieldId + " = \"" + ExpressionTextBuilder.EscapeStringForExpression(customFilter.Value) + "\"");
                        }
                    }
                    else
                    {
                        // The Agent field compares AgentId directly; any other field compares its
                        // nested Id. For example, FieldId "Project" with Value "5" gives
                        // "Project.Id != null && Project.Id = 5".
                        var agent = customFilter.FieldId == "Agent" ? string.Empty : ".";
                        sb.Append(customFilter.FieldId + agent + "Id != null && " + customFilter.FieldId + agent + "Id = " + FormatIdValue(customFilter.Value));
                    }
                }
                break;

                case FilterValueTypes.SelectOrString:
                    if (customFilter.Value != null)
                    {
                        var value = ExpressionTextBuilder.EscapeStringForExpression(customFilter.Value);
                        var fieldElement = string.Empty;
                        // Maps known FieldIds to the prefix of the flattened Id and Name members;
                        // an unknown FieldId leaves the prefix empty, so bare Id and Name are
                        // used.
                        switch (customFilter.FieldId)
                        {
                            case "WorkDefinition":
                                fieldElement = "WorkDefinition";
                                break;

                            case "Project":
                                fieldElement = "Project";
                                break;

                            case "Agent":
                                fieldElement = "Agent";
                                break;
                        }

                        // Equals compares by id; NotEqual, DoesNotContain and every other operator
                        // compare by name text. For example, NotEqual "abc" on Project gives
                        // "(ProjectName == null || ProjectName != "abc")".
                        if (customFilter.ConditionOperator == FilterConditions.Equals)
                        {
                            sb.Append($"({fieldElement}Id != null && {fieldElement}Id = {FormatIdValue(customFilter.Value)})");
                        }
                        else if (customFilter.ConditionOperator == FilterConditions.NotEqual)
                        {
                            sb.Append($"({fieldElement}Name == null || {fieldElement}Name != \"{value}\")");
                        }
                        else if (customFilter.ConditionOperator == FilterConditions.DoesNotContain)
                        {
                            sb.Append($"({fieldElement}Name == null || !{fieldElement}Name.Contains(\"{value}\"))");
                        }
                        else
                        {
                            // The operator text becomes a method called on Name; for example,
                            // "StartsWith" gives ProjectName.StartsWith("x").
                            sb.Append($"({fieldElement}Name != null && {fieldElement}Name.{customFilter.ConditionOperator}(\"{value}\"))");
                        }
                    }

                    break;

                case FilterValueTypes.String:
                    if (customFilter.Value != null)
                    {
                        var value = ExpressionTextBuilder.EscapeStringForExpression(customFilter.Value);
                        // The negated operators also match rows whose field is null or empty; the
                        // other operators need a non-null field.
                        if (customFilter.ConditionOperator == FilterConditions.DoesNotContain)
                        {
                            sb.Append($"(string.IsNullOrEmpty({customFilter.FieldId}) || !{customFilter.FieldId}.Contains(\"{value}\"))");
                        }
                        else if (customFilter.ConditionOperator == FilterConditions.NotEqual)
                        {
                            sb.Append($"(string.IsNullOrEmpty({customFilter.FieldId}) || {customFilter.FieldId} != \"{value}\")");
                        }
                        else
                        {
                            sb.Append($"({customFilter.FieldId} != null && {customFilter.FieldId}.{customFilter.ConditionOperator}(\"{value}\"))");
                        }
                    }

                    break;

                case FilterValueTypes.Number:
                    if (customFilter.Value != null)
                    {
                        // FormatIdValue keeps the comparison numeric when Value parses as a long,
                        // and quotes it otherwise.
                        sb.Append($"({customFilter.FieldId} != null && {customFilter.FieldId} = {FormatIdValue(customFilter.Value)})");
                    }

                    break;

                case FilterValueTypes.SelectOneOf:
                    // Always true, so a SelectOneOf row never narrows log results, though it still
                    // takes its place in the AND chain.
                    sb.Append("(true = true)");
                    break;
            }

            // Joins rows with AND. A row that appended nothing gets none, so the text never
            // holds "AND AND" or ends with "AND".
            if (rowStart > 0 && sb.Length > rowStart)
            {
                sb.Insert(rowStart, " AND ");
            }
        }

        return sb.ToString();
    }

    /// <summary>
    /// Null or empty passes. Otherwise each dot-separated segment must start with a letter or
    /// underscore and hold only letters, digits or underscores, so "Project.Name" passes while
    /// "Project..Name", "1Name" and "Name)" throw.
    /// </summary>
    private static void EnsureMemberPath(string fieldId)
    {
        if (!string.IsNullOrEmpty(fieldId) &&
            !fieldId.Split('.').All(p => p.Length > 0 && (char.IsLetter(p[0]) || p[0] == '_') && p.All(c => char.IsLetterOrDigit(c) || c == '_')))
        {
            throw new ArgumentException("Invalid field identifier.", nameof(fieldId));
        }
    }

    /// <summary>
    /// NumberStyles.Integer allows surrounding whitespace and a sign, so " 42 " gives 42 and "-7"
    /// gives -7. "abc" gives "abc" escaped inside quotes, and null gives an empty quoted string.
    /// </summary>
    private static string FormatIdValue(string value)
    {
        return long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var id)
            ? id.ToString(CultureInfo.InvariantCulture)
            : "\"" + ExpressionTextBuilder.EscapeStringForExpression(value ?? string.Empty) + "\"";
    }
}
