/*
 * Turns a project template list filter's custom filter rows into one predicate string, joining the
 * rows' conditions with AND. Rows are first narrowed by IsMemberPath and by dropping
 * LockoutEnabled. The value type and the condition operator of each remaining row then pick a
 * template, and quoted values pass through EscapeStringForExpression. A row that writes nothing,
 * such as a string kind with a null value, adds no separator, so an empty list yields an empty
 * string.
 */
using System.Linq.Expressions;
using System.Text;
using GalmeRo.Common.Extensions;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.CustomQueryModels;

namespace GalmeRo.BusinessLogic.Specifications.ProjectTemplates;

public static class ProjectTemplateListExpressionTextBuilder
{
    public static string GetCustomFilterString(ProjectTemplateListFilter filter)
    {
        // The field id is pasted into the text unquoted, so only dotted identifiers get through; a
        // row with FieldId "Author-Id" or "1Name" is dropped here.
        List<CustomFilterItem> filters = filter.CustomFilters.Where(w => w.FieldId != "LockoutEnabled" && IsMemberPath(w.FieldId)).ToList();

        StringBuilder sb = new StringBuilder();

        for (int i = 0; i < filters.Count; i++)
        {
            var currentFilter = filters[i];
            int startLength = sb.Length;
            if (currentFilter.ValueType == FilterValueTypes.SelectOrString)
            {
                if (currentFilter.Value != null)
                {
                    string safeValue = currentFilter.Value.EscapeStringForExpression();
                    // The field id is cut down to its prefix by removing Name, so "AuthorName"
                    // becomes "Author" and the templates can append Id or Name; a plain "Name"
                    // becomes empty, which gives bare Id and Name.
                    string fieldId = currentFilter.FieldId == "Name" ? string.Empty : currentFilter.FieldId;
                    fieldId = fieldId.Replace("Name", string.Empty);
                    // A value that parses as an int goes in unquoted so it can be compared with an
                    // integer Id, e.g. "12" gives Id = 12; any other value is escaped and quoted.
                    string idValue = int.TryParse(currentFilter.Value, out int parsedId) ? currentFilter.Value : $"\"{safeValue}\"";
                    if (currentFilter.ConditionOperator == FilterConditions.Equals && currentFilter.FieldId == "Name")
                    {
                        sb.Append($"({fieldId}Id != null && {fieldId}Id = {idValue})");
                    }
                    else if (currentFilter.ConditionOperator == FilterConditions.Equals)
                    {
                        // Author ids are always quoted, even when all digits, so "42" gives
                        // AuthorId = "42" rather than a number.
                        if (fieldId == "Author")
                        {
                            sb.Append($"({fieldId}Id != null && {fieldId}Id = \"{safeValue}\")");
                        }
                        else
                        {
                            sb.Append($"({fieldId}Id != null && {fieldId}Id = {idValue})");
                        }
                    }
                    else if (currentFilter.ConditionOperator == FilterConditions.NotEqual)
                    {
                        // The negative conditions also accept a missing name, so rows whose name
                        // is null still match NotEqual and DoesNotContain.
                        sb.Append($"({fieldId}Name == null || {fieldId}Name != \"{safeValue}\")");
                    }
                    else if (currentFilter.ConditionOperator == FilterConditions.DoesNotContain)
                    {
                        sb.Append($"({fieldId}Name == null || !{fieldId}Name.Contains(\"{safeValue}\"))");
                    }
                    else
                    {
                        // For any other operator, its enum name becomes the string method called
                        // on the name property.
                        sb.Append($"({fieldId}Name != null && {fieldId}Name.{currentFilter.ConditionOperator}(\"{safeValue}\"))");
                    }
                }
            }
            else if (currentFilter.ValueType == FilterValueTypes.String)
            {
                if (currentFilter.Value != null)
                {
                    string safeValue = currentFilter.Value.EscapeStringForExpression();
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
            else if (currentFilter.ValueType == FilterValueTypes.Number)
            {
                // A value that parses as an int is inserted as written; anything else, null
                // included, is compared as an escaped quoted string, so null gives Field = "".
                if (int.TryParse(currentFilter.Value, out int value))
                {
                    sb.Append(currentFilter.FieldId + " = " + currentFilter.Value);
                }
                else
                {
                    sb.Append(currentFilter.FieldId + " = \"" + (currentFilter.Value ?? string.Empty).EscapeStringForExpression() + "\"");
                }
            }
            else if (currentFilter.ValueType == FilterValueTypes.Select)
            {
                // Select rows ignore the condition operator and always test equality against the
                // escaped, quoted value.
                sb.Append($"{currentFilter.FieldId} == \"{(currentFilter.Value ?? string.Empty).EscapeStringForExpression()}\"");
            }

            // Separator is placed before a row's text only when the row produced text and earlier
            // text exists.
            if (sb.Length > startLength && startLength > 0)
            {
                sb.Insert(startLength, " AND ");
            }
        }
        return sb.ToString();
    }

    /// <summary>
    /// Accepts one or more dot-separated parts, each starting with a letter or underscore and
    /// holding only letters, digits or underscores; "Author.Name" and "_x1" pass, while "a..b",
    /// "a." and "a b" fail.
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
