/*
 * Builds a text filter expression for a dependency version list from its custom filters, adding
 * one term per filter and joining the terms with " AND ". A number filter whose filter element
 * names an enum in the namespace of AgentAction is written as a direct comparison on the field.
 * Other number filters compare the field's Id. Every non-number filter becomes the always-true
 * term "(true = true)".
 */
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Enums;
using System.Text;

namespace GalmeRo.BusinessLogic.Specifications.NugetDependencies;

public static class NugetDependencyVersionListExpressionTextBuilder
{
    public static string GetCustomFilterString(DependencyVersionListFilter filter,
        int clientTimeZoneOffset)
    {
        // Drops filters on LockoutEnabled and any field id that IsPlainFieldId rejects.
        var customFilterGroups = filter.CustomFilters
            .Where(w => w.FieldId != "LockoutEnabled" && ExpressionTextBuilder.IsPlainFieldId(w.FieldId)).ToList();

        var builder = new StringBuilder();

        // Collects the names of every enum declared in the same namespace as AgentAction. The list
        // is used to tell whether a filter element names such an enum.
        var dictionaryNames = typeof(AgentAction).Assembly.GetTypes().Where(x =>
                x.IsEnum && x.Namespace == typeof(AgentAction).Namespace).Select(x => x.Name)
            .ToList() ?? [];

        for (var i = 0; i < customFilterGroups.Count; i++)
        {
            var customFilter = customFilterGroups[i];

            switch (customFilter.ValueType)
            {
                case FilterValueTypes.Number:
                    {
                        // When the filter element's name matches one of those enum names, the
                        // field itself is compared rather than its Id.
                        if (customFilter.FilterElement != null && 
                            dictionaryNames.Contains(customFilter.FilterElement.ToString()))
                        {
                            // An integer value such as 3 gives "Field = 3".
                            if (int.TryParse(customFilter.Value, out _))
                            {
                                builder.Append(
                                    customFilter.FieldId + " = " + customFilter.Value);
                                break;
                            }

                            // The Status element with the value NotActive becomes a null test on
                            // the field instead of a comparison.
                            if (customFilter.FilterElement == FilterElements.Status && customFilter.Value == "NotActive")
                            {
                                builder.Append(
                                    customFilter.FieldId + "== null");
                                break;
                            }

                            // Any other value is escaped and compared as a quoted string.
                            builder.Append(
                                customFilter.FieldId + " = \"" +
                                ExpressionTextBuilder.EscapeStringForExpression(customFilter.Value ?? string.Empty) + "\"");

                            break;
                        }

                        // Otherwise, field Owner with value 7 gives "Owner.Id != null && Owner.Id
                        // = 7".
                        builder.Append(
                            $"{customFilter.FieldId}.Id != null && {customFilter.FieldId}.Id = {FormatIdValue(customFilter.Value)}");
                        break;
                    }

                // Select, string, boolean and unknown types all add an always-true term. This
                // keeps the AND chain well formed without narrowing the results.
                case FilterValueTypes.SelectOrString:
                case FilterValueTypes.String:
                case FilterValueTypes.Boolean:
                default:
                    builder.Append(
                        "(true = true)");
                    break;
            }

            // The separator follows each term except the last. Every filter adds a term, so no
            // empty slot ever sits between separators.
            if (i < customFilterGroups.Count - 1)
            {
                builder.Append(" AND ");
            }
        }

        return builder.ToString();
    }

    /// <summary>
    /// Integer values are written trimmed and unquoted. Other values, null included, become escaped
    /// quoted strings.
    /// </summary>
    private static string FormatIdValue(string? value)
    {
        return long.TryParse(value, out _)
            ? value!.Trim()
            : "\"" + ExpressionTextBuilder.EscapeStringForExpression(value ?? string.Empty) + "\"";
    }
}
