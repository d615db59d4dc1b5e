/*
 * Writes a data queue list's custom filters as one text condition, each filter in parentheses and
 * joined by AND, in list order after dropping FieldId "LockoutEnabled". Link fields
 * (SelectOrString) test an id or a Name member chosen from FieldId, text fields (String) use
 * FieldId as the member path, and date filters add an always-true term. Any case that cannot be
 * built writes "(false = true)", which matches nothing.
 */
using System.Text;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Specifications.Data;

public static class DataQueueExpressionTextBuilder
{
    public static string GetCustomFilterString(DataQueueListFilter filter)
    {
        // With no remaining filters the loop never runs, and an empty string is returned.
        var filters = filter.CustomFilters.Where(w => w.FieldId != "LockoutEnabled").ToList();
        var expressions = new StringBuilder();
        for (var i = 0; i < filters.Count; i++)
        {
            var item = filters[i];
            var lengthBefore = expressions.Length;
            switch (item.ValueType)
            {
                case FilterValueTypes.SelectOrString:
                {
                    if (item.Value != null)
                    {
                        var valueString = ExpressionTextBuilder.EscapeStringForExpression(item.Value);
                        // Picks the member prefix: Project gives ProjectId/ProjectName, TaskQueue
                        // gives QueueId/QueueName, and Task or any other field gives the bare
                        // Id/Name.
                        var entity = string.Empty;
                        switch (item.FieldId)
                        {
                            case "Project":
                                entity = "Project";
                                break;
                            case "TaskQueue":
                                entity = "Queue";
                                break;
                            case "Task":
                                entity = string.Empty;
                                break;
                        }

                        // When no named case fits, the operator's text becomes a method called on
                        // the Name member, but only if IsMemberName accepts it as a plain
                        // identifier.
                        var operatorName = $"{item.ConditionOperator}";
                        // Equals compares ids, so the value must parse as a long: FieldId
                        // "TaskQueue" with value "42" writes "(QueueId != null && QueueId = 42)",
                        // while "abc" writes "(false = true)".
                        if (item.ConditionOperator == FilterConditions.Equals)
                        {
                            if (long.TryParse(item.Value, out var idValue)) expressions.Append($"({entity}Id != null && {entity}Id = {idValue})");
                            else expressions.Append("(false = true)");
                        }
                        else if (item.ConditionOperator == FilterConditions.NotEqual) expressions.Append($"({entity}Name == null || {entity}Name != \"{valueString}\")");
                        else if (item.ConditionOperator == FilterConditions.DoesNotContain) expressions.Append($"({entity}Name == null || !{entity}Name.Contains(\"{valueString}\"))");
                        else if (IsMemberName(operatorName, false)) expressions.Append($"({entity}Name != null && {entity}Name.{operatorName}(\"{valueString}\"))");
                        else expressions.Append("(false = true)");
                    }

                    break;
                }
                case FilterValueTypes.String:
                {
                    if (item.Value != null)
                    {
                        var valueString = ExpressionTextBuilder.EscapeStringForExpression(item.Value);
                        var operatorName = $"{item.ConditionOperator}";
                        // FieldId goes into the text as a member path, so it must pass
                        // IsMemberName with dots allowed, as in "Owner.Name". The negative
                        // operators also accept null or empty fields.
                        if (!IsMemberName(item.FieldId, true)) expressions.Append("(false = true)");
                        else if (item.ConditionOperator == FilterConditions.DoesNotContain) expressions.Append($"(string.IsNullOrEmpty({item.FieldId}) || !{item.FieldId}.Contains(\"{valueString}\"))");
                        else if (item.ConditionOperator == FilterConditions.NotEqual) expressions.Append($"(string.IsNullOrEmpty({item.FieldId}) || {item.FieldId} != \"{valueString}\")");
                        else if (IsMemberName(operatorName, false)) expressions.Append($"({item.FieldId} != null && {item.FieldId}.{operatorName}(\"{valueString}\"))");
                        else expressions.Append("(false = true)");
                    }

                    break;
                }
                // "(true = true)" keeps every row but still counts as written output, so it still
                // gets an AND separator.
                case FilterValueTypes.DateTime:
                    expressions.Append("(true = true)");
                    break;
            }

            // The separator is placed only before a filter that wrote something and follows an
            // earlier written part, so a link or text filter with a null value adds nothing.
            if (expressions.Length > lengthBefore && lengthBefore > 0) expressions.Insert(lengthBefore, " AND ");
        }

        return expressions.ToString();
    }

    /// <summary>
    /// "Task_1" passes, while "1Task" and "a b" fail. "A.B" passes only when allowPath is true,
    /// since dots are accepted only then.
    /// </summary>
    private static bool IsMemberName(string? value, bool allowPath)
    {
        return !string.IsNullOrEmpty(value)
               && (char.IsLetter(value[0]) || value[0] == '_')
               && value.All(c => char.IsLetterOrDigit(c) || c == '_' || (allowPath && c == '.'));
    }
}
