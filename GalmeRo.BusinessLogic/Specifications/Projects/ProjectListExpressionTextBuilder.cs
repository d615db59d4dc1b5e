/*
 * Turns a project list's custom filters into one text filter expression, with one term per filter
 * joined by " AND ". The shape of each term depends on the filter's value type and condition
 * operator. Select filters test an Id or Name property derived from the field id, string filters
 * test the field directly, number filters compare the field to a value, and boolean filters add an
 * always-true term. User values pass through EscapeStringForExpression before they are quoted.
 */
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Enums;
using System.Text;

namespace GalmeRo.BusinessLogic.Specifications.Projects;

public static class ProjectListExpressionTextBuilder
{
    public static string GetCustomFilterString(ProjectListFilter filter)
    {
        // Drops LockoutEnabled filters and any field id that IsPlainFieldId rejects before any
        // text is built.
        var customFilterGroups = filter.CustomFilters
            .Where(w => w.FieldId != "LockoutEnabled" && ExpressionTextBuilder.IsPlainFieldId(w.FieldId)).ToList();

        var builder = new StringBuilder();

        for (var i = 0; i < customFilterGroups.Count; i++)
        {
            var customFilter = customFilterGroups[i];
            // Remembers where this filter's term begins, so a separator can be inserted in front
            // of it afterwards.
            var termStart = builder.Length;

            switch (customFilter.ValueType)
            {
                case FilterValueTypes.SelectOrString:
                    {
                        // A select filter with a null value adds no term.
                        if (customFilter.Value != null)
                        {
                            var searchTerm = ExpressionTextBuilder.EscapeStringForExpression(customFilter.Value);

                            // The Name field maps to the plain Id and Name properties, so its
                            // prefix is empty. Any other field, such as Group, maps to GroupId and
                            // GroupName.
                            var fieldName = customFilter.FieldId == "Name" ? string.Empty : customFilter.FieldId;

                            // Equals on Name compares Id, so value 12 gives "(Id != null && Id =
                            // 12)".
                            if (customFilter.ConditionOperator == FilterConditions.Equals && customFilter.FieldId == "Name")
                            {
                                builder.Append(
                                    $"({fieldName}Id != null && {fieldName}Id = {FormatIdValue(customFilter.Value)})");
                            }
                            else if (customFilter.ConditionOperator == FilterConditions.Equals)
                            {
                                // Author ids are always quoted strings, so value 5 gives AuthorId
                                // = "5" rather than a bare number.
                                if (fieldName == "Author")
                                {
                                    builder.Append(
                                        $"({fieldName}Id != null && {fieldName}Id = \"{searchTerm}\")");
                                }
                                else
                                {
                                    // Other fields go through FormatIdValue: a numeric value stays
                                    // bare and anything else is quoted.
                                    builder.Append(
                                        $"({fieldName}Id != null && {fieldName}Id = {FormatIdValue(customFilter.Value)})");
                                }
                            }
                            else if (customFilter.ConditionOperator == FilterConditions.NotEqual)
                            {
                                // NotEqual tests the Name property and also lets rows with a null
                                // name pass.
                                builder.Append(
                                    $"({fieldName}Name == null || {fieldName}Name != \"{searchTerm}\")");
                            }
                            else if (customFilter.ConditionOperator == FilterConditions.DoesNotContain)
                            {
                                // DoesNotContain likewise lets rows with a null name pass, so
                                // value ab on field Group gives "(GroupName == null ||
                                // !GroupName.Contains("ab"))".
                                builder.Append(
                                    $"({fieldName}Name == null || !{fieldName}Name.Contains(\"{searchTerm}\"))");
                            }
                            else
                            {
                                // Any other operator is written as a method call on the Name
                                // property, named by the operator's text, after a null check.
                                builder.Append(
                                    $"({fieldName}Name != null && {fieldName}Name.{customFilter.ConditionOperator}(\"{searchTerm}\"))");
                            }
                        }
                        break;
                    }
                case FilterValueTypes.String:
                    {
                        // A string filter with a null value adds no term.
                        if (customFilter.Value != null)
                        {
                            var searchTerm = ExpressionTextBuilder.EscapeStringForExpression(customFilter.Value);

                            // DoesNotContain and NotEqual let null or empty fields pass. For
                            // example, field Title with value x and DoesNotContain gives
                            // "(string.IsNullOrEmpty(Title) || !Title.Contains("x"))".
                            if (customFilter.ConditionOperator == FilterConditions.DoesNotContain)
                            {
                                builder.Append(
                                    $"(string.IsNullOrEmpty({customFilter.FieldId}) || !{customFilter.FieldId}.Contains(\"{searchTerm}\"))");
                            }
                            else if (customFilter.ConditionOperator == FilterConditions.NotEqual)
                            {
                                builder.Append($"(string.IsNullOrEmpty({customFilter.FieldId}) || {customFilter.FieldId} != \"{searchTerm}\")");
                            }
                            else
                            {
                                // Any other operator calls the method named by the operator's text
                                // on the field, after a null check.
                                builder.Append(
                                    $"({customFilter.FieldId} != null && {customFilter.FieldId}.{customFilter.ConditionOperator}(\"{searchTerm}\"))");
                            }
                        }
                        break;
                    }
                case FilterValueTypes.Number:
                    {
                        // Integer values are written bare, as in "Version = 3". Any other value,
                        // null included, is escaped and quoted.
                        if (int.TryParse(customFilter.Value, out _))
                        {
                            builder.Append(
                                customFilter.FieldId + " = " + customFilter.Value);
                        }
                        else
                        {
                            builder.Append(
                                customFilter.FieldId + " = \"" +
                                ExpressionTextBuilder.EscapeStringForExpression(customFilter.Value ?? string.Empty) + "\"");
                        }

                        break;
                    }
                case FilterValueTypes.Boolean:
                    // Boolean filters add an always-true term and so narrow nothing.
                    builder.Append(
                        "(true = true)");
                    break;
            }

            // The separator is added before each term that follows an earlier term. A filter whose
            // case appends nothing gets no separator.
            if (termStart > 0 && builder.Length > termStart)
            {
                // Inserting at termStart pushes the new term to the right. After "A" and a new
                // term "B", the text becomes "A AND B". A first filter that adds nothing leaves
                // termStart at zero for the next filter, so no leading separator appears.
                builder.Insert(termStart, " AND ");
            }
        }

        return builder.ToString();
    }

    /// <summary>
    /// Numeric values are written trimmed and bare. Other values, null included, become escaped
    /// quoted strings.
    /// </summary>
    private static string FormatIdValue(string? value)
    {
        return long.TryParse(value, out _)
            ? value!.Trim()
            : "\"" + ExpressionTextBuilder.EscapeStringForExpression(value ?? string.Empty) + "\"";
    }
}
