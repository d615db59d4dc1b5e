/*
 * Builds a text filter expression from a list filter's custom filters. Only number filters produce
 * terms, and each term is a null check plus an equality test on the field id with "Id" appended.
 * The joined text is then cleaned of a few dot patterns before it is returned.
 */
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Enums;
using System.Text;

namespace GalmeRo.BusinessLogic.Specifications.MailAccounts;

public static class MailAccountListExpressionTextBuilder
{
    public static string GetCustomFilterString<TFilter>(TFilter filter) where TFilter : ListFilterBase
    {
        // Drops filters on the LockoutEnabled field, and any filter whose field id IsPlainFieldId
        // rejects, before any text is built.
        var customFilterGroups = filter.CustomFilters
            .Where(w => w.FieldId != "LockoutEnabled" && ExpressionTextBuilder.IsPlainFieldId(w.FieldId)).ToList();

        var builder = new StringBuilder();

        for (var i = 0; i < customFilterGroups.Count; i++)
        {
            var customFilter = customFilterGroups[i];

            // Only number filters add text. Other types add nothing, and the terms that are added
            // are joined by " AND ".
            if (customFilter.ValueType == FilterValueTypes.Number)
            {
                if (builder.Length > 0) builder.Append(" AND ");
                builder.Append(
                    customFilter.FieldId + "Id != null && " + customFilter.FieldId + "Id = " +
                    FormatIdValue(customFilter.Value));
            }
        }

        // Removes leftover dots: "(." becomes "(", "Name.Id." becomes "Id", and " ." becomes a
        // single space.
        return builder.ToString().Replace("(.", "(")
            .Replace("Name.Id.", "Id").Replace(" .", " ");
    }

    /// <summary>
    /// A numeric value such as " 42" is written trimmed as a bare 42. Anything else, including
    /// null, becomes an escaped quoted string.
    /// </summary>
    private static string FormatIdValue(string? value)
    {
        return long.TryParse(value, out _)
            ? value!.Trim()
            : "\"" + ExpressionTextBuilder.EscapeStringForExpression(value ?? string.Empty) + "\"";
    }
}
