/*
 * Turns a robot list filter's custom filter rows into one predicate string, joining the rows'
 * conditions with AND, and shifts client dates to UTC by the given hour offset. A row is kept only
 * if its field id passes IsMemberPath and is not LockoutEnabled. The row's value type then picks a
 * branch, and the condition operator picks a template inside it. A null value, an unparsable date
 * or an unhandled Select field writes nothing, so that row adds no condition and no separator.
 */
using System.Globalization;
using System.Text;
using GalmeRo.Common.Extensions;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.ViewModels;
using EVVIVIO.Utilities.QLicenseCore;

namespace GalmeRo.BusinessLogic.Specifications.Robot;

public static class RobotListExpressionTextBuilder
{
    /// <summary>
    /// clientTimeZoneOffset counts whole hours and is subtracted from each parsed date, so an
    /// offset of 2 turns local midnight into 22:00 UTC of the previous day.
    /// </summary>
    public static string GetCustomFilterString(RobotListFilter filter, int clientTimeZoneOffset)
    {
        List<CustomFilterItem> filters = filter.CustomFilters.Where(w => w.FieldId != "LockoutEnabled" && IsMemberPath(w.FieldId)).ToList();

        StringBuilder sb = new StringBuilder();

        for (int i = 0; i < filters.Count; i++)
        {
            var currentFilter = filters[i];
            int lengthBefore = sb.Length;
            switch (currentFilter.ValueType)
            {
                case FilterValueTypes.DateTime:
                    // Dates are parsed with the invariant culture; a value that fails to parse
                    // leaves the row without a condition.
                    if (DateTime.TryParse(currentFilter.Value, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime validDate))
                    {
                        DateTime asUtc =
                            DateTime.SpecifyKind(
                                validDate.AddHours(-clientTimeZoneOffset),
                                DateTimeKind.Utc);
                        string dateAsUtcString = asUtc.ToString("o");
                        if (currentFilter.ConditionOperator == FilterConditions.On)
                        {
                            DateTime asUtcToNextDay = asUtc.AddDays(1);
                            // A value at local midnight means the whole day, giving a range from
                            // the start to the start plus one day. Any other time of day gives a
                            // one-second window, so 14:30:00 local matches only that second. The
                            // hour is taken from validDate because the offset shift can make the
                            // UTC hour nonzero even for midnight.
                            if (asUtc.Second != 0 || asUtc.Minute != 0 || validDate.Hour != 0)
                            {
                                asUtcToNextDay = asUtc.AddSeconds(1);
                            }

                            string dateAsUtcStringNextDay = asUtcToNextDay.ToString("o");
                            // The "o" round-trip text keeps the UTC marker, and ToUniversalTime
                            // converts the parsed bound back to UTC; the lower bound is inclusive
                            // and the upper bound exclusive.
                            sb.Append($"{currentFilter.FieldId} >= DateTime.Parse(\"{dateAsUtcString}\").ToUniversalTime() AND ");
                            sb.Append($"{currentFilter.FieldId} < DateTime.Parse(\"{dateAsUtcStringNextDay}\").ToUniversalTime()");
                        }
                        else if (currentFilter.ConditionOperator == FilterConditions.After)
                        {
                            sb.Append($"{currentFilter.FieldId} > DateTime.Parse(\"{dateAsUtcString}\").ToUniversalTime()");
                        }
                        else if (currentFilter.ConditionOperator == FilterConditions.Before)
                        {
                            sb.Append($"{currentFilter.FieldId} < DateTime.Parse(\"{dateAsUtcString}\").ToUniversalTime()");

                        }
                        else
                        {
                            // Any other date operator is written by its enum name between the
                            // field and the value.
                            sb.Append($"{currentFilter.FieldId} {currentFilter.ConditionOperator} DateTime.Parse(\"{dateAsUtcString}\").ToUniversalTime()");
                        }
                    }
                    break;

                case FilterValueTypes.String:
                    {
                        if (currentFilter.Value != null)
                        {
                            string safeValue = currentFilter.Value.EscapeStringForExpression();
                            // String rows let null or empty fields satisfy the negative
                            // conditions; for any other operator, its enum name is called as a
                            // string method on the field.
                            if (currentFilter.ConditionOperator == FilterConditions.DoesNotContain)
                            {
                                sb.Append($"(string.IsNullOrEmpty({currentFilter.FieldId}) || !{currentFilter.FieldId}.Contains(\"{safeValue}\"))");
                            }
                            else if (currentFilter.ConditionOperator == FilterConditions.NotEqual)
                            {
                                sb.Append($"(string.IsNullOrEmpty({currentFilter.FieldId}) || {currentFilter.FieldId} != \"{safeValue}\")");
                            }
                            else
                            {
                                sb.Append($"({currentFilter.FieldId} != null && {currentFilter.FieldId}.{currentFilter.ConditionOperator}(\"{safeValue}\"))");
                            }
                        }
                    }
                    break;

                case FilterValueTypes.SelectOrString:
                    if (currentFilter.Value != null)
                    {
                        string safeValue = currentFilter.Value.EscapeStringForExpression();
                        string expression = string.Empty;
                        // Both the field's Name and the value are lowered, so name comparisons
                        // ignore case.
                        if (currentFilter.ConditionOperator == FilterConditions.DoesNotContain)
                        {
                            expression =
                                "(" + currentFilter.FieldId + ".Name == null || !" +
                                currentFilter.FieldId + ".Name.ToLower().Contains(\"" + safeValue.ToLower() + "\"))";
                        }
                        else if (currentFilter.ConditionOperator == FilterConditions.NotEqual)
                        {
                            expression =
                                "(" + currentFilter.FieldId + ".Name == null || " +
                                currentFilter.FieldId + ".Name.ToLower() != \"" + safeValue.ToLower() + "\")";
                        }
                        else if (currentFilter.ConditionOperator == FilterConditions.Equals)
                        {
                            // Equals compares the related entity's Id: digits go in unquoted, so
                            // "7" gives Field.Id=7, while other text calls Id.Equals with the
                            // quoted value.
                            if (int.TryParse(currentFilter.Value, out int validId))
                            {
                                expression = "(" + currentFilter.FieldId + @" != null && " + currentFilter.FieldId + @".Id=" + currentFilter.Value + ")";
                            }
                            else
                            {
                                expression = "(" + currentFilter.FieldId + @" != null && " +
                                    currentFilter.FieldId + @".Id." + currentFilter.ConditionOperator.ToString() + @"(""" + safeValue + @"""))";
                            }
                        }
                        else
                        {
                            expression =
                                "(" + currentFilter.FieldId + ".Name != null && " +
                                currentFilter.FieldId + ".Name.ToLower()." +
                                currentFilter.ConditionOperator.ToString() + "(\"" + safeValue.ToLower() + "\"))";
                        }

                        // Collapses paths whose field id already ends in Name, e.g.
                        // "GroupName.Name" becomes "GroupName".
                        sb.Append(expression
                            .Replace("Name.Id", "Id")
                            .Replace("Name.Name", "Name"));
                    }
                    break;

                case FilterValueTypes.Select:
                    // Select rows are handled only for LicenseType, IsFree and LicenseStatus; any
                    // other Select field adds nothing.
                    if (currentFilter.FieldId == nameof(RobotListItem.LicenseType))
                    {
                        sb.Append(currentFilter.FieldId + " = \"" + (currentFilter.Value ?? string.Empty).EscapeStringForExpression() + "\"");

                    }
                    else if (currentFilter.FieldId.Equals(nameof(RobotListItem.IsFree)))
                    {
                        // IsFree becomes true only for the exact value "Free"; any other value,
                        // null included, gives false.
                        sb.Append(currentFilter.FieldId + " = " + (currentFilter.Value == "Free" ? "true" : "false"));
                    }
                    else if (currentFilter.FieldId == nameof(RobotListItem.LicenseStatus) && !string.IsNullOrEmpty(currentFilter.Value))
                    {
                        // The value arrives as the enum's number and is written as the
                        // LicenseStatus name, or as digits when no member has that number; a
                        // non-numeric value makes int.Parse throw FormatException.
                        var selectedLicenseStatus = (LicenseStatus)int.Parse(currentFilter.Value);
                        sb.Append(currentFilter.FieldId + " = \"" + selectedLicenseStatus.ToString() + "\"");
                    }
                    break;
            }

            // The separator is placed before a row's condition when an earlier row wrote one;
            // rows that write nothing add no separator.
            if (sb.Length > lengthBefore && lengthBefore > 0)
            {
                sb.Insert(lengthBefore, " AND ");
            }
        }
        return sb.ToString();
    }

    /// <summary>
    /// Each dot-separated part must start with a letter or underscore and hold only letters, digits
    /// or underscores, and empty parts fail, so "a." and "a..b" are rejected.
    /// </summary>
    private static bool IsMemberPath(string? fieldId)
    {
        if (string.IsNullOrEmpty(fieldId))
        {
            return false;
        }

        foreach (string part in fieldId.Split('.'))
        {
            if (part.Length == 0 || !(char.IsLetter(part[0]) || part[0] == '_') || !part.All(c => char.IsLetterOrDigit(c) || c == '_'))
            {
                return false;
            }
        }
        return true;
    }

}
