/*
 * Builds predicate text for the task list from the filter's CustomFilters rows, after dropping
 * every row whose FieldId is "LockoutEnabled". Each remaining row has its FieldId checked as a
 * dotted identifier path, becomes one clause and is joined to the earlier ones with AND. It
 * follows the same escaping and id formatting rules as LogListExpressionTextBuilder, but has no
 * date handling. SelectOneOf rows become Any clauses over a collection member.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Specifications.Tasks;

public static class TaskListExpressionTextBuilder
{
    public static string GetCustomFilterString(TaskListFilter filter)
    {
        // грязные хаки ввиду временной демо-реализации фильтра
        var filters = filter.CustomFilters.Where(w => w.FieldId != "LockoutEnabled").ToList();
        var sb = new StringBuilder();
        // Names of the enum types in AgentAction's namespace; a Select row whose FilterElement
        // name appears here is compared as an enum value.
        var taskLogsEnumTypes = typeof(AgentAction).Assembly.GetTypes().Where(x => x.IsEnum && x.Namespace == typeof(AgentAction).Namespace).Select(x => x.Name).ToList() ?? new List<string>();
        for (var i = 0; i < filters.Count; i++)
        {
            var customFilter = filters[i];
            // Start offset of this row's text, used for the AND insertion and the empty-row check
            // below.
            var rowStart = sb.Length;
            // Throws ArgumentException on a malformed path before anything from the row is
            // appended.
            EnsureMemberPath(customFilter.FieldId);
            switch (customFilter.ValueType)
            {
                case FilterValueTypes.Select:
                    // FilterElement is compared by its name against the enum type names.
                    if (customFilter.FilterElement is not null && taskLogsEnumTypes.Contains(customFilter.FilterElement.ToString()))
                    {
                        if (int.TryParse(customFilter.Value, out var value))
                        {
                            sb.Append(customFilter.FieldId + " = " + customFilter.Value);
                        }
                        else
                        {
                            if (customFilter.FilterElement == FilterElements.WorkStatus && customFilter.Value == "NotActive")  // ручной костыль не меняя модель AgentTaskStatus нужно допилить таким образом не активное состояние
                            {
                                // Matches rows whose field holds no value. The text has no space
                                // before ==, for example "Status== null".
                                sb.Append(customFilter.FieldId + "== null");
                            }
                            else
                            {
                                sb.Append(customFilter.FieldId + " = \"" + ExpressionTextBuilder.EscapeStringForExpression(customFilter.Value) + "\"");
                            }
                        }
                    }
                    else
                    {
                        // Every other Select row compares the nested Id of a related entity, for
                        // example "Agent.Id != null && Agent.Id = 7".
                        sb.Append(customFilter.FieldId + ".Id != null && " + customFilter.FieldId + ".Id = " + FormatIdValue(customFilter.Value));
                    }

                    break;

                case FilterValueTypes.SelectOrString:
                    if (customFilter.Value != null)
                    {
                        var value = ExpressionTextBuilder.EscapeStringForExpression(customFilter.Value);
                        var fieldElement = string.Empty;
                        // TaskQueue maps to the Queue prefix (QueueId, QueueName). Task and any
                        // unknown FieldId use bare Id and Name.
                        switch (customFilter.FieldId)
                        {
                            case "Project":
                                fieldElement = "Project";
                                break;

                            case "TaskQueue":
                                fieldElement = "Queue";
                                break;

                            case "AccessGroup":
                                fieldElement = "AccessGroup";
                                break;

                            case "Task":
                                fieldElement = string.Empty;
                                break;
                        }

                        // Equals compares by id through FormatIdValue; NotEqual, DoesNotContain
                        // and any other operator compare the Name text.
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
                            // The operator text is used as a method name on Name, for example
                            // QueueName.Contains("x").
                            sb.Append($"({fieldElement}Name != null && {fieldElement}Name.{customFilter.ConditionOperator}(\"{value}\"))");
                        }
                    }

                    break;

                case FilterValueTypes.String:
                    if (customFilter.Value != null)
                    {
                        var value = ExpressionTextBuilder.EscapeStringForExpression(customFilter.Value);

                        // The negated operators also match a null or empty field; the other
                        // operators need a non-null field.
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

                case FilterValueTypes.SelectOneOf:
                    // Agents is compared through each element's Id, for example "Agents.Any(Id ==
                    // 3)".
                    if (customFilter.FieldId == "Agents")
                    {
                        sb.Append(customFilter.FieldId + ".Any(Id == " + FormatIdValue(customFilter.Value) + ")");
                    }
                    else
                    {
                        // Other collections compare each element directly through it, for example
                        // "Tags.Any(it == 3)".
                        sb.Append(customFilter.FieldId + ".Any(it == " + FormatIdValue(customFilter.Value) + ")");
                    }

                    break;
            }

            // Rows that appended nothing get no AND.
            if (rowStart > 0 && sb.Length > rowStart)
            {
                // For example, rows A, B and C where B appended nothing give "A AND C".
                sb.Insert(rowStart, " AND ");
            }
        }

        return sb.ToString();
    }

    /// <summary>
    /// Same rule as in LogListExpressionTextBuilder: null or empty passes, and each dotted segment
    /// must be an identifier.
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
    /// A long is written bare; any other text, or null, is escaped and quoted.
    /// </summary>
    private static string FormatIdValue(string value)
    {
        return long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var id)
            ? id.ToString(CultureInfo.InvariantCulture)
            : "\"" + ExpressionTextBuilder.EscapeStringForExpression(value ?? string.Empty) + "\"";
    }
}
