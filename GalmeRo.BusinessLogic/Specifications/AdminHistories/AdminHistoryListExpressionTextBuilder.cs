/*
 * Turns the custom filters of an admin history list filter into one text predicate, one clause per
 * filter joined by AND. Only filters with a simple field id and a DateTime, SelectOneOf or String
 * value type can yield a real clause. All others yield "(true = true)" so the joins stay valid.
 * DateTime values are shifted from client time to UTC by the given hour offset before they are
 * written.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Master.Common;
using GalmeRo.BusinessLogic.Specifications.AdminHistories;
using GalmeRo.BusinessLogic.Specifications;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Specifications.AdminHistories;

public static class AdminHistoryListExpressionTextBuilder {
    public static string GetCustomFilterString(AdminHistoryListFilter filter, IDateTimeProvider dateTimeProvider, int clientTimeZoneOffset) {
        var filterStringBuilder = new StringBuilder();

        for (var i = 0; i < filter.CustomFilters.Count; i++) {
            var item = filter.CustomFilters[i];
            var lengthBefore = filterStringBuilder.Length;
            // A field id with any character other than a letter, digit, underscore or dot goes to
            // the Undefined case and becomes the true clause.
            switch (IsSimpleToken(item.FieldId) ? item.ValueType : FilterValueTypes.Undefined) {
                case FilterValueTypes.DateTime:
                    if (DateTime.TryParse(item.Value, CultureInfo.InvariantCulture, DateTimeStyles.None, out var dateTime)) {
                        // With offset 2, a parsed 10:30:00 becomes 08:30:00, and marking it Utc
                        // makes the "o" format end in Z.
                        var utcDateTime = DateTime.SpecifyKind(dateTime.AddHours(-clientTimeZoneOffset), DateTimeKind.Utc);
                        var parsedUtcDateTimeInString = utcDateTime.ToString("o");

                        if (item.ConditionOperator == FilterConditions.Equals) {
                            var nextUtcDateTime = utcDateTime.AddDays(1);

                            // Equals on a midnight value matches a whole day; any other time
                            // matches one second, e.g. 08:30:00 gives >= 08:30:00 and < 08:30:01.
                            // The hour test reads the parsed client value, not the UTC one.
                            if (utcDateTime.Second != 0 || utcDateTime.Minute != 0 || dateTime.Hour != 0) {
                                nextUtcDateTime = utcDateTime.AddSeconds(1);
                            }

                            var parsedNextUtcDateTimeInString = nextUtcDateTime.ToString("o");
                            filterStringBuilder.Append($"{item.FieldId} >= DateTime.Parse(\"{parsedUtcDateTimeInString}\").ToUniversalTime() AND ");
                            filterStringBuilder.Append($"{item.FieldId} < DateTime.Parse(\"{parsedNextUtcDateTimeInString}\").ToUniversalTime()");
                        }
                        else if (item.ConditionOperator == FilterConditions.GreaterThan) {
                            filterStringBuilder.Append($"{item.FieldId} > DateTime.Parse(\"{parsedUtcDateTimeInString}\").ToUniversalTime()");
                        }
                        else if (item.ConditionOperator == FilterConditions.LessThan) {
                            filterStringBuilder.Append($"{item.FieldId} < DateTime.Parse(\"{parsedUtcDateTimeInString}\").ToUniversalTime()");
                        }
                        else {
                            filterStringBuilder.Append($"{item.FieldId} {item.ConditionOperator} DateTime.Parse(\"{parsedUtcDateTimeInString}\").ToUniversalTime()");
                        }
                    }

                    break;
                case FilterValueTypes.SelectOneOf:
                    // Status maps the value "Active" to true and any other non-empty value to
                    // false. Other fields use a membership test: the value stays bare if it is a
                    // simple token once leading minus signs are dropped, so "-5" gives Any(it ==
                    // -5); otherwise it is escaped and quoted.
                    if (item.FieldId.Equals("Status") && !string.IsNullOrEmpty(item.Value))
                        filterStringBuilder.Append(item.FieldId + " = " + (item.Value.Equals(UserStatus.Active.ToString()) ? "true" : "false"));
                    else
                        filterStringBuilder.Append(item.FieldId + ".Any(it == " + (IsSimpleToken(item.Value?.TrimStart('-')) ? item.Value : "\"" + ExpressionTextBuilder.EscapeStringForExpression(item.Value ?? string.Empty) + "\"") + ")");
                    break;
                case FilterValueTypes.String:
                    // Name filters always yield the true clause.
                    if (item.FieldId.Equals("Name"))
                        filterStringBuilder.Append("(true = true)");
                    else {
                        if (item.Value != null) {
                            var escapedValue = ExpressionTextBuilder.EscapeStringForExpression(item.Value);

                            if (item.ConditionOperator == FilterConditions.DoesNotContain) {
                                filterStringBuilder.Append("(string.IsNullOrEmpty(" + item.FieldId + ") || !" + item.FieldId + ".Contains(\"" + escapedValue + "\"))");
                            }
                            else if (item.ConditionOperator == FilterConditions.NotEqual) {
                                filterStringBuilder.Append("(string.IsNullOrEmpty(" + item.FieldId + ") || " + item.FieldId + " != \"" + escapedValue + "\")");
                            }
                            else {
                                // The operator's enum name becomes the method called, e.g.
                                // Contains with x gives Field.Contains("x").
                                filterStringBuilder.Append(item.FieldId + "." + item.ConditionOperator + "(\"" + escapedValue + "\")");
                            }
                        }
                    }
                    break;
                case FilterValueTypes.Undefined:
                case FilterValueTypes.Number:
                case FilterValueTypes.Boolean:
                    filterStringBuilder.Append("(true = true)");
                    break;
            }
            // A failed date parse, a null string value or an unlisted value type appends nothing,
            // so the true clause fills the slot.
            if (filterStringBuilder.Length == lengthBefore) {
                filterStringBuilder.Append("(true = true)");
            }
            if (i < filter.CustomFilters.Count - 1) {
                filterStringBuilder.Append(" AND ");
            }
        }

        // Three literal replacements run over the finished text, e.g. " .Status" becomes "
        // Status".
        return filterStringBuilder.ToString().Replace("(.", "(").Replace("Name.Id.", "Id").Replace(" .", " ");
    }

    private static bool IsSimpleToken(string value) {
        return value != null && Regex.IsMatch(value, @"^[A-Za-z0-9_.]+$");
    }
}
