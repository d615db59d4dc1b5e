/*
 * Turns a filter's custom filter rows into one text predicate, with rows joined by AND. Each row's
 * FieldId is first checked to be a dotted member path, then its ValueType decides how the value is
 * written. Dates are shifted by the runtime time-zone offset and written as DateTime.Parse calls,
 * string values are escaped through ExpressionTextBuilder, and numbers go through ToNumberLiteral,
 * which reprints them with invariant culture or throws. A row that writes nothing leaves no stray
 * AND. An invalid field path, or non-numeric text where a number is required, aborts the whole
 * build with an exception.
 */
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Enums;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using GalmeRo.Common.Exceptions;
using System.Linq.Expressions;

namespace GalmeRo.BusinessLogic.Specifications
{
    public static class RpaParameterListExpressionTextBuilder
    {
        public static string GetCustomFilterString<TFilter>(TFilter filter) where TFilter : ListFilterBase
        {
            // Rows for the LockoutEnabled field are dropped here and never reach the output.
            var customFilters = filter.CustomFilters.Where(w => w.FieldId != "LockoutEnabled").ToList();
            StringBuilder sb = new StringBuilder();

            // Holds the names of every enum declared in AgentAction's namespace. A Select row
            // whose FilterElement name is in this list is written as a plain field comparison
            // rather than an Id lookup.
            var agentActionTypes = typeof(AgentAction).Assembly.GetTypes().Where(x => x.IsEnum && x.Namespace == typeof(AgentAction).Namespace).Select(x => x.Name).ToList() ?? new List<string>();

            for (int i = 0; i < customFilters.Count; i++)
            {
                var customFilter = customFilters[i];
                // rowStart marks where this row's text begins, so the AND joiner can be inserted
                // there afterwards.
                var rowStart = sb.Length;
                // FieldId is concatenated into the text without escaping, so only dotted
                // identifiers are accepted. Anything else throws ArgumentException before this row
                // writes any text.
                EnsureMemberPath(customFilter.FieldId);


                switch (customFilter.ValueType)
                {

                    case FilterValueTypes.DateTime:
                        // Text that does not parse adds nothing for this row, and no AND joiner.
                        if (DateTime.TryParse(customFilter.Value, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime entryUtc))
                        {
                            // The parsed time is moved back by RuntimeContext.TimeZoneOffset hours
                            // and marked UTC; with an offset of 2, a midnight entry becomes 22:00
                            // UTC of the previous day.
                            DateTime timeZoneNeutralDateTime = DateTime.SpecifyKind(entryUtc.AddHours(-RuntimeContext.TimeZoneOffset), DateTimeKind.Utc);
                            // The round-trip "o" format keeps the UTC marker, so DateTime.Parse in
                            // the generated text reads back the same instant.
                            var dateString = timeZoneNeutralDateTime.ToString("o");
                            if (customFilter.ConditionOperator == FilterConditions.Equals)
                            {
                                // Equals becomes a half-open range; for a midnight entry it is
                                // [start, start plus one day), which covers the whole day.
                                DateTime entryNext = timeZoneNeutralDateTime.AddDays(1);
                                // Hour, minutes and seconds are taken from the time before the
                                // shift.
                                if ((entryUtc.Second != 0 || 
                                     entryUtc.Minute != 0) ||
                                     entryUtc.Hour != 0)
                                {
                                    // An entry with any time of day matches only that second;
                                    // 14:30:00 gives the range [14:30:00, 14:30:01), shifted by
                                    // the offset.
                                    entryNext = timeZoneNeutralDateTime.AddSeconds(1);
                                }
                                var nextDateString = entryNext.ToString("o");
                                sb.Append($"{customFilter.FieldId} >= DateTime.Parse(\"{dateString}\").ToUniversalTime() AND ");
                                sb.Append($"{customFilter.FieldId} < DateTime.Parse(\"{nextDateString}\").ToUniversalTime()");
                            }
                            else if (customFilter.ConditionOperator == FilterConditions.GreaterThan)
                            {
                                sb.Append($"{customFilter.FieldId} > DateTime.Parse(\"{dateString}\").ToUniversalTime()");
                            }
                            else if (customFilter.ConditionOperator == FilterConditions.LessThan)
                            {
                                sb.Append($"{customFilter.FieldId} < DateTime.Parse(\"{dateString}\").ToUniversalTime()");
                            }
                            else
                            {
                                // Any other operator is written by its enum name, placed between
                                // the field and the date.
                                sb.Append($"{customFilter.FieldId} {customFilter.ConditionOperator} DateTime.Parse(\"{dateString}\").ToUniversalTime()");
                            }
                        }
                        break;
                    case FilterValueTypes.Select: // Fast filter AgentsView
                        // Without a FilterElement, or when its name is not among the enum types
                        // found above, the field is treated as a related object and matched by its
                        // numeric Id.
                        if (customFilter.FilterElement.HasValue)
                        {                            
                            if (agentActionTypes.Contains(customFilter.FilterElement.ToString()))
                            {
                                // Integer text is appended unquoted, since it passed int.TryParse.
                                if (int.TryParse(customFilter.Value, out int id))
                                {
                                    sb.Append(customFilter.FieldId + " = " + customFilter.Value);
                                }
                                else
                                {
                                    var escapedValue = customFilter.Value != null ? ExpressionTextBuilder.EscapeStringForExpression(customFilter.Value) : customFilter.Value;
                                    if (customFilter.FilterElement == FilterElements.Status)
                                    {
                                        // For Status, the value NotActive also matches rows whose
                                        // CurrentStatus is null. The left test compares two
                                        // literals, so it is fixed true or false for the whole
                                        // query.
                                        sb.Append("((\"" + escapedValue + "\" = \"NotActive\" && CurrentStatus = null) || " + customFilter.FieldId + " = \"" + escapedValue + "\")");
                                    }                                       
                                    else	
                                        sb.Append(customFilter.FieldId + " = \"" + escapedValue + "\"");
                                }
                            }
                            else
                            {
                                // ToNumberLiteral throws FormatException for text that is not a
                                // number.
                                sb.Append(customFilter.FieldId + ".Id != null && " + customFilter.FieldId + ".Id = " + ToNumberLiteral(customFilter.Value));
                            }
                        }
                        else
                        {
                            sb.Append(customFilter.FieldId + ".Id != null && " + customFilter.FieldId + ".Id = " + ToNumberLiteral(customFilter.Value));
                        }
                        break;
                    case FilterValueTypes.SelectOrString:
                        // A null value adds nothing. For the Key field, the Key text is compared,
                        // except that Equals matches by numeric Id. Other fields compare the
                        // related object's Name in lower case, except that Equals compares its Id.
                        if (customFilter.Value != null)
                        {
                            var value = ExpressionTextBuilder.EscapeStringForExpression(customFilter.Value);
                            var strFilter = string.Empty;
                            if (customFilter.FieldId == "Key")
                            {
                                if (customFilter.ConditionOperator == FilterConditions.DoesNotContain)
                                    strFilter = "(Key == null || !Key.Contains(\"" + value + "\"))";
                                else if (customFilter.ConditionOperator == FilterConditions.NotEqual)
                                    strFilter = "(Key == null || Key != \"" + value + "\")";
                                else if (customFilter.ConditionOperator == FilterConditions.Equals)
                                {
                                    // This branch appends directly and leaves strFilter empty, so
                                    // the later Append of strFilter adds nothing.
                                    sb.Append("(Id == " + ToNumberLiteral(customFilter.Value) + ")");
                                }
                                else
                                    strFilter = "(Key != null && Key." + customFilter.ConditionOperator.ToString() + "(\"" + value + "\"))";
                            }
                            else if (customFilter.ConditionOperator == FilterConditions.DoesNotContain)
                                strFilter = "(" + customFilter.FieldId + ".Name == null || !" + customFilter.FieldId + ".Name.ToLower().Contains(\"" + value.ToLower() + "\"))";
                            else if (customFilter.ConditionOperator == FilterConditions.NotEqual)
                                strFilter = "(" + customFilter.FieldId + ".Name == null || " + customFilter.FieldId + ".Name.ToLower() != \"" + value.ToLower() + "\")";
                            else if (customFilter.ConditionOperator == FilterConditions.Equals)
                            {
                                // With integer text, Id is compared as a number; other text is
                                // written as a call named by the operator, giving Id.Equals with
                                // the escaped value.
                                if (int.TryParse(customFilter.Value, out var intResult))
                                {
                                    sb.Append("(" + customFilter.FieldId + " != null && " + customFilter.FieldId + ".Id=" + customFilter.Value + ")");
                                }
                                else
                                {
                                    sb.Append("(" + customFilter.FieldId + " != null && " + customFilter.FieldId + ".Id." + customFilter.ConditionOperator.ToString() + "(\"" + value + "\"))");
                                }
                            }
                            else
                                strFilter = "(" + customFilter.FieldId + ".Name != null && " + customFilter.FieldId + ".Name.ToLower()." + customFilter.ConditionOperator.ToString() + "(\"" + value.ToLower() + "\"))";

                            // Appends the text built by the other branches, which is empty after
                            // the two Equals branches that wrote directly.
                            sb.Append(strFilter);

                        }
                        break;
                    case FilterValueTypes.String:
                        // A null value adds nothing. The negative operators also let null or empty
                        // fields pass, while the others need a non-empty field and use the
                        // operator's enum name as the string method called on it.
                        if (customFilter.Value != null)
                        {
                            var stringValue = ExpressionTextBuilder.EscapeStringForExpression(customFilter.Value);
                            if (customFilter.ConditionOperator == FilterConditions.DoesNotContain)
                                sb.Append("(string.IsNullOrEmpty(" + customFilter.FieldId + ") || !" + customFilter.FieldId + ".Contains(\"" + stringValue + "\"))");
                            else if (customFilter.ConditionOperator == FilterConditions.NotEqual)
                                sb.Append("(string.IsNullOrEmpty(" + customFilter.FieldId + ") || " + customFilter.FieldId + " != \"" + stringValue + "\")");
                            else
                                sb.Append("(!string.IsNullOrEmpty(" + customFilter.FieldId + ") && " + customFilter.FieldId + "." + customFilter.ConditionOperator.ToString() + "(\"" + stringValue + "\"))");
                        }
                        break;
                    case FilterValueTypes.SelectOneOf:

                        // AccessGroupId is matched here as comma-separated text, so the value is
                        // looked for in the middle, at the start, at the end, or as the whole
                        // string. The commas keep value 3 from matching "13" while still matching
                        // "1,3,5".
                        if (customFilter.FieldId.Equals("AccessGroupId"))
                        {
                            var groupValue = customFilter.Value != null ? ExpressionTextBuilder.EscapeStringForExpression(customFilter.Value) : customFilter.Value;

                            sb.Append("(" + customFilter.FieldId + ".Contains(\"," + groupValue + ",\") OR " +
                                        customFilter.FieldId + ".StartsWith(\"" + groupValue + ",\") OR " +
                                        customFilter.FieldId + ".EndsWith(\"," + groupValue + "\") OR " +
                                        customFilter.FieldId + ".Equals(\"" + groupValue + "\"))");
                        }
                        else
                        {
                            // Other fields are treated as collections tested with Any on each
                            // element it, e.g. value 7 gives Field.Any(it == 7).
                            sb.Append(customFilter.FieldId + ".Any(it == " + ToNumberLiteral(customFilter.Value) + ")");
                        }

                        break;
                    case FilterValueTypes.Number:
                        // A null number is written as 0 rather than skipped, so the row then
                        // matches Field = 0.
                        sb.Append(customFilter.FieldId + " = " + ToNumberLiteral(customFilter.Value ?? "0"));
                        break;
                    // Unknown value types add no text and no AND joiner.
                    default:
                        break;
                }

                // A joiner goes before each row that wrote text, when earlier text exists, so rows
                // that wrote nothing leave no gaps between ANDs.
                if (sb.Length > rowStart && rowStart > 0)
                {
                    // Inserting at rowStart puts the joiner before this row's text: rows "A = 1"
                    // and "B = 2" give "A = 1 AND B = 2".
                    sb.Insert(rowStart, " AND ");
                }
            }


            // When no row wrote any text, the result is an empty string.
            return sb.ToString();

        }

        /// <summary>
        /// Accepts only dot-separated parts that start with a letter or underscore and contain only
        /// letters, digits and underscores. "Owner.Name" passes, while "Owner..Name" or "a-b"
        /// throws. A null or empty field returns without being checked.
        /// </summary>
        private static void EnsureMemberPath(string fieldId)
        {
            if (string.IsNullOrEmpty(fieldId))
                return;

            bool isMemberPath = fieldId.Split('.').All(part =>
                part.Length > 0 &&
                (char.IsLetter(part[0]) || part[0] == '_') &&
                part.All(c => char.IsLetterOrDigit(c) || c == '_'));

            if (!isMemberPath)
                throw new ArgumentException("Invalid filter field: " + fieldId);
        }

        /// <summary>
        /// Parses with invariant culture and Float style, which allows a sign, a decimal point and
        /// an exponent but no thousands separators, then prints the decimal back with invariant
        /// culture. For example, "1e3" becomes "1000", while "1,5" and null throw FormatException.
        /// </summary>
        private static string ToNumberLiteral(string value)
        {
            if (value == null || !decimal.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out decimal number))
                throw new FormatException("Invalid numeric filter value.");

            return number.ToString(CultureInfo.InvariantCulture);
        }
    }
}
