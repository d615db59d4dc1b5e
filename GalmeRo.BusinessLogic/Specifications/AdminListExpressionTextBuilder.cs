/*
 * Turns the custom filters of an AdminListFilter into one predicate string, where each filter
 * becomes one term and the terms are joined with " AND ". The shape of each term depends on the
 * filter's ValueType. For Select filters it also depends on whether FilterElement names an enum
 * type declared next to AgentAction. MemberPath checks field paths and NumericLiteral re-emits
 * numbers, and both throw ArgumentException, which aborts the whole string. Text values go through
 * ExpressionTextBuilder.EscapeStringForExpression before they are quoted.
 */
using System.Linq;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.ViewModels;
using System.Text;
using GalmeRo.Common.Models;
using System;
using System.Globalization;
using Quartz.Util;
using System.Collections.Generic;

namespace GalmeRo.BusinessLogic.Specifications
{
    public static class AdminListExpressionTextBuilder
    {
        public static string GetCustomFilterString(AdminListFilter filter, int clientTimeZoneOffset)
        {
            // LockoutEnabled filters are dropped before the loop, so the joiner test below counts
            // only the remaining filters; with none left the result is an empty string.
            var customFilters = filter.CustomFilters.Where(w => w.FieldId != "LockoutEnabled").ToList();

            var sql = new StringBuilder();
            // Collects the name of every enum declared in AgentAction's assembly and namespace. A
            // Select filter whose FilterElement name appears here is compared as an enum value
            // rather than as a reference by Id.
            var agentActions = typeof(AgentAction).Assembly.GetTypes().Where(x => x.IsEnum && x.Namespace == typeof(AgentAction).Namespace).Select(x => x.Name).ToList() ?? new();
            for (int i = 0; i < customFilters.Count; i++)
            {
                var item = customFilters[i];

                switch (item.ValueType)
                {
                    case FilterValueTypes.Select:
                        if (item.FilterElement != null)
                        {
                            if (agentActions.Contains(item.FilterElement.ToString()))
                            {
                                // An integer value is compared as a number, so FieldId Status with
                                // value "3" gives Status = 3.
                                if (int.TryParse(item.Value, out _))
                                {
                                    sql.Append(MemberPath(item.FieldId) + " = " + NumericLiteral(item.Value));
                                }
                                else if(item.FilterElement == FilterElements.UserStatus && item.Value == UserStatus.Blocked.ToString())
                                {
                                    // For the UserStatus element, the Blocked value is matched by
                                    // a null field rather than by its name.
                                    sql.Append($"{MemberPath(item.FieldId)}== null");
                                }
                                else
                                {
                                    // Other values are compared as quoted text; a null Value
                                    // concatenates as nothing, giving Field = "".
                                    string escapedEnumValue = item.Value != null ? ExpressionTextBuilder.EscapeStringForExpression(item.Value) : item.Value;
                                    sql.Append(MemberPath(item.FieldId) + " = \"" + escapedEnumValue + "\"");
                                }                             
                            }
                            else
                            {
                                // Non-enum elements are treated as references: the nested Id must
                                // be present and equal the number, so Group with "12" gives
                                // Group.Id != null && Group.Id = 12.
                                sql.Append(MemberPath(item.FieldId) + ".Id != null && " + MemberPath(item.FieldId) + ".Id = " + NumericLiteral(item.Value));
                            }
                        }
                        else
                        {
                            sql.Append(MemberPath(item.FieldId) + ".Id != null && " + MemberPath(item.FieldId) + ".Id = " + NumericLiteral(item.Value));
                        }
                        
                        break;

                    case FilterValueTypes.SelectOrString:
                        if (item.Value != null)
                        {
                            string escapedItemValue = ExpressionTextBuilder.EscapeStringForExpression(item.Value);
                            // The prefix picks the flat columns to compare: Project gives
                            // ProjectId/ProjectName, TaskQueue gives QueueId/QueueName, and Task
                            // or any other FieldId leaves it empty, giving Id/Name.
                            string dataBaseName = string.Empty;
                            switch (item.FieldId)
                            {
                                case "Project":
                                    dataBaseName = "Project";
                                    break;
                                case "TaskQueue":
                                    dataBaseName = "Queue";
                                    break;
                                case "Task":
                                    dataBaseName = string.Empty;
                                    break;
                            }

                            if (item.ConditionOperator == FilterConditions.Equals)
                            {
                                // Equals compares by Id, so Value must be an integer: TaskQueue
                                // with "7" gives (QueueId != null && QueueId = 7).
                                sql.Append($"({dataBaseName}Id != null && {dataBaseName}Id = {NumericLiteral(item.Value)})");
                            }
                            else if (item.ConditionOperator == FilterConditions.NotEqual)
                            {
                                // Both negative conditions count a missing Name as a match, so
                                // rows without a name are kept.
                                sql.Append($"({dataBaseName}Name == null || {dataBaseName}Name != \"{escapedItemValue}\")");
                            }
                            else if (item.ConditionOperator == FilterConditions.DoesNotContain)
                            {
                                sql.Append($"({dataBaseName}Name == null || !{dataBaseName}Name.Contains(\"{escapedItemValue}\"))");
                            }
                            else
                            {
                                // Any other condition becomes a method call named after the enum
                                // value; a condition named StartsWith with "abc" gives (Name !=
                                // null && Name.StartsWith("abc")).
                                sql.Append($"({dataBaseName}Name != null && {dataBaseName}Name.{item.ConditionOperator}(\"{escapedItemValue}\"))");
                            }
                        }
                        else
                        {
                            sql.Append("(true = true)");
                        }
                        break;

                    case FilterValueTypes.String:
                        if (item.Value != null)
                        {
                            if (item.FieldId == "UserGroups")
                            {
                                sql.Append("(true = true)");
                                // This break leaves only the switch, so the " AND " joiner below
                                // is still appended after a UserGroups term.
                                break;
                            }

                            string escapedItemValue = ExpressionTextBuilder.EscapeStringForExpression(item.Value);
                            string fieldId = MemberPath(item.FieldId);
                            if (item.ConditionOperator == FilterConditions.DoesNotContain)
                            {
                                // For both negative conditions here, a null or empty field counts
                                // as a match.
                                sql.Append($"(string.IsNullOrEmpty({fieldId}) || !{fieldId}.Contains(\"{escapedItemValue}\"))");
                            }
                            else if (item.ConditionOperator == FilterConditions.NotEqual)
                            {
                                sql.Append($"(string.IsNullOrEmpty({fieldId}) || {fieldId} != \"{escapedItemValue}\")");
                            }
                            else
                            {
                                sql.Append($"({fieldId} != null && {fieldId}.{item.ConditionOperator}(\"{escapedItemValue}\"))");
                            }
                        }
                        else
                        {
                            sql.Append("(true = true)");
                        }
                        break;

                    case FilterValueTypes.DateTime:
                    case FilterValueTypes.Number:
                    default:
                        sql.Append("(true = true)");
                        break;
                }

                // Filters with a null Value or another type append a true placeholder, so every
                // " AND " joins two terms.
                if (i < customFilters.Count - 1)
                {
                    sql.Append(" AND ");
                }
            }
            return sql.ToString();
        }

        /// <summary>
        /// Accepts a dotted path only when every segment is an identifier and returns it unchanged.
        /// Owner.Name passes, while "Name) || (true" or Owner..Name throws.
        /// </summary>
        private static string MemberPath(string fieldId)
        {
            if (string.IsNullOrEmpty(fieldId) || !fieldId.Split('.').All(IsIdentifier))
                throw new ArgumentException($"Invalid filter field '{fieldId}'.", nameof(fieldId));

            return fieldId;
        }

        /// <summary>
        /// A segment must be non-empty, start with a letter or underscore, and continue with
        /// letters, digits or underscores; char.IsLetter also accepts non-Latin letters.
        /// </summary>
        private static bool IsIdentifier(string part) =>
            part.Length > 0
            && (char.IsLetter(part[0]) || part[0] == '_')
            && part.All(c => char.IsLetterOrDigit(c) || c == '_');

        /// <summary>
        /// Parses with the invariant culture and NumberStyles.Integer, which allow a sign and
        /// surrounding whitespace, then formats the long again. " -42 " becomes -42, while "4.2",
        /// an empty string or null throws.
        /// </summary>
        private static string NumericLiteral(string value)
        {
            if (!long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out long number))
                throw new ArgumentException($"Invalid filter value '{value}'.", nameof(value));

            return number.ToString(CultureInfo.InvariantCulture);
        }
    }
}
