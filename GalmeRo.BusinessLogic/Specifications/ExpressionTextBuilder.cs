using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Master.Common;
using GalmeRo.Common.Constants;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Specifications
{
    /// <summary>
    /// Builds System.Linq.Dynamic.Core filter text from the custom filter rows of any list, and
    /// holds the string helpers the list-specific builders share.
    /// </summary>
    public static class ExpressionTextBuilder
    {
        /// <summary>
        /// Escapes a value for use inside a double-quoted string literal of the expression text:
        /// a backslash becomes \\ and a quote becomes \", so the value cannot close the literal.
        /// </summary>
        public static string EscapeStringForExpression(this string value)
        {
            return value.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }

        /// <summary>
        /// True only for a non-empty string of letters, digits, '_' and '.', so a field id cannot add
        /// operators or quotes to the expression.
        /// </summary>
        public static bool IsPlainFieldId(string? fieldId)
        {
            return !string.IsNullOrEmpty(fieldId)
                && fieldId.All(c => char.IsLetterOrDigit(c) || c == '_' || c == '.');
        }

        /// <summary>
        /// Lower-cases the first character only, e.g. "ActionTime" gives "actionTime", the form in
        /// which clients send column names.
        /// </summary>
        public static string FirstCharOfWordToLower(this string value)
        {
            return string.IsNullOrEmpty(value) ? value : char.ToLowerInvariant(value[0]) + value.Substring(1);
        }

        /// <summary>
        /// One clause per custom filter row, joined with " AND "; an empty string when no row gives
        /// a clause. Dates entered by the user are moved to UTC by clientTimeZoneOffset hours. A
        /// period row (see FilterElementsGroup.Periods) becomes a date row "from the period start".
        /// Field ids go into the text unquoted, so a field that is not a dotted member path
        /// throws.
        /// </summary>
        public static string GetCustomFilterString(this ListFilterBase filter, IDateTimeProvider dateTimeProvider, int clientTimeZoneOffset = 0)
        {
            var clauses = new List<string>();
            // Rows whose element is named after one of these enums compare the field with the
            // value itself instead of with a related entity's Id.
            var enumNames = typeof(AgentAction).Assembly.GetTypes()
                .Where(x => x.IsEnum && x.Namespace == typeof(AgentAction).Namespace)
                .Select(x => x.Name)
                .ToList();

            foreach (var row in filter.CustomFilters.Where(w => w.FieldId != "LockoutEnabled"))
            {
                var item = row;

                if (FilterElementsGroup.Periods.Any(p => p == item.FilterElement) &&
                    Enum.TryParse(item.Value, out Period period))
                {
                    item = new CustomFilterItem
                    {
                        FieldId = item.FieldId,
                        ValueType = FilterValueTypes.DateTime,
                        ConditionOperator = FilterConditions.GreaterOrEqual,
                        Value = PeriodTargetDateHelper.ToStartDate(period, dateTimeProvider, clientTimeZoneOffset)
                            .ToString(CultureInfo.InvariantCulture),
                    };
                }

                EnsureMemberPath(item.FieldId);

                var clause = item.ValueType switch
                {
                    FilterValueTypes.String => StringClause(item),
                    FilterValueTypes.Number => NumberClause(item),
                    FilterValueTypes.Boolean => bool.TryParse(item.Value, out var flag)
                        ? $"{item.FieldId} = {(flag ? "true" : "false")}"
                        : null,
                    FilterValueTypes.DateTime => DateTimeClause(item, clientTimeZoneOffset),
                    FilterValueTypes.Select => SelectClause(item, enumNames),
                    FilterValueTypes.SelectOrString => EntityClause(item),
                    FilterValueTypes.SelectOneOf => item.Value == null
                        ? null
                        : $"{item.FieldId}.Any(it == {ValueLiteral(item.Value)})",
                    _ => null
                };

                if (!string.IsNullOrEmpty(clause))
                {
                    clauses.Add(clause);
                }
            }

            return string.Join(" AND ", clauses);
        }

        /// <summary>
        /// Negative conditions also match empty text; the other operators are called as string
        /// methods (Contains, StartsWith, EndsWith, Equals).
        /// </summary>
        private static string? StringClause(CustomFilterItem item)
        {
            if (item.Value == null)
            {
                return null;
            }

            var value = item.Value.EscapeStringForExpression();

            return item.ConditionOperator switch
            {
                FilterConditions.DoesNotContain => $"(string.IsNullOrEmpty({item.FieldId}) || !{item.FieldId}.Contains(\"{value}\"))",
                FilterConditions.NotEqual => $"(string.IsNullOrEmpty({item.FieldId}) || {item.FieldId} != \"{value}\")",
                FilterConditions.Contains or FilterConditions.StartsWith or FilterConditions.EndsWith or FilterConditions.Equals or null
                    => $"({item.FieldId} != null && {item.FieldId}.{item.ConditionOperator ?? FilterConditions.Equals}(\"{value}\"))",
                _ => null
            };
        }

        private static string? NumberClause(CustomFilterItem item)
        {
            if (!decimal.TryParse(item.Value, NumberStyles.Number, CultureInfo.InvariantCulture, out var number))
            {
                return null;
            }

            var literal = number.ToString(CultureInfo.InvariantCulture);

            return item.ConditionOperator switch
            {
                FilterConditions.NotEqual => $"{item.FieldId} != {literal}",
                FilterConditions.GreaterThan => $"{item.FieldId} > {literal}",
                FilterConditions.LessThan => $"{item.FieldId} < {literal}",
                FilterConditions.GreaterOrEqual => $"{item.FieldId} >= {literal}",
                FilterConditions.LessOrEqual => $"{item.FieldId} <= {literal}",
                _ => $"{item.FieldId} = {literal}"
            };
        }

        /// <summary>
        /// An equality on a value without a time of day covers that whole day; with a time it
        /// covers that one second.
        /// </summary>
        private static string? DateTimeClause(CustomFilterItem item, int clientTimeZoneOffset)
        {
            if (!DateTime.TryParse(item.Value, CultureInfo.InvariantCulture, DateTimeStyles.None, out var dateTime))
            {
                return null;
            }

            var utcDateTime = DateTime.SpecifyKind(dateTime.AddHours(-clientTimeZoneOffset), DateTimeKind.Utc);
            var from = $"DateTime.Parse(\"{utcDateTime:o}\").ToUniversalTime()";

            switch (item.ConditionOperator)
            {
                case FilterConditions.GreaterThan:
                case FilterConditions.After:
                    return $"{item.FieldId} > {from}";
                case FilterConditions.LessThan:
                case FilterConditions.Before:
                    return $"{item.FieldId} < {from}";
                case FilterConditions.GreaterOrEqual:
                    return $"{item.FieldId} >= {from}";
                case FilterConditions.LessOrEqual:
                    return $"{item.FieldId} <= {from}";
                case FilterConditions.Equals:
                case FilterConditions.DateEqual:
                case FilterConditions.On:
                case null:
                    var upperBound = dateTime.TimeOfDay == TimeSpan.Zero ? utcDateTime.AddDays(1) : utcDateTime.AddSeconds(1);
                    return $"{item.FieldId} >= {from} AND {item.FieldId} < DateTime.Parse(\"{upperBound:o}\").ToUniversalTime()";
                default:
                    return null;
            }
        }

        /// <summary>
        /// A chosen value: for an enum element the field is compared with the value (a number as
        /// it is, a name in quotes); otherwise the value is the Id of the related entity.
        /// </summary>
        private static string? SelectClause(CustomFilterItem item, List<string> enumNames)
        {
            if (item.Value == null)
            {
                return null;
            }

            if (item.FilterElement != null && enumNames.Contains(item.FilterElement.ToString()!))
            {
                return $"{item.FieldId} = {ValueLiteral(item.Value)}";
            }

            return $"({item.FieldId}.Id != null && {item.FieldId}.Id = {ValueLiteral(item.Value)})";
        }

        /// <summary>
        /// A related entity picked from a list or typed as text: equality compares its Id column
        /// (FieldId + "Id"), the text operators work on its Name column (FieldId + "Name").
        /// </summary>
        private static string? EntityClause(CustomFilterItem item)
        {
            if (item.Value == null)
            {
                return null;
            }

            var value = item.Value.EscapeStringForExpression();
            var idField = item.FieldId + "Id";
            var nameField = item.FieldId + "Name";

            return item.ConditionOperator switch
            {
                FilterConditions.Equals or null => $"({idField} != null && {idField} = {ValueLiteral(item.Value)})",
                FilterConditions.NotEqual => $"({nameField} == null || {nameField} != \"{value}\")",
                FilterConditions.DoesNotContain => $"({nameField} == null || !{nameField}.Contains(\"{value}\"))",
                FilterConditions.Contains or FilterConditions.StartsWith or FilterConditions.EndsWith
                    => $"({nameField} != null && {nameField}.{item.ConditionOperator}(\"{value}\"))",
                _ => null
            };
        }

        /// <summary>
        /// A whole number is written as it is, anything else as an escaped quoted string.
        /// </summary>
        private static string ValueLiteral(string value)
        {
            return long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var number)
                ? number.ToString(CultureInfo.InvariantCulture)
                : "\"" + value.EscapeStringForExpression() + "\"";
        }

        private static void EnsureMemberPath(string fieldId)
        {
            var isMemberPath = !string.IsNullOrEmpty(fieldId) && fieldId.Split('.').All(part =>
                part.Length > 0 &&
                (char.IsLetter(part[0]) || part[0] == '_') &&
                part.All(c => char.IsLetterOrDigit(c) || c == '_'));

            if (!isMemberPath)
            {
                throw new ArgumentException($"Invalid filter field '{fieldId}'.", nameof(fieldId));
            }
        }
    }
}
