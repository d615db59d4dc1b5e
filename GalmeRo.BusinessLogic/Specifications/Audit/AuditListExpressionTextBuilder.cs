/*
 * Builds a text predicate for the audit list from its custom filters, skipping only
 * LockoutEnabled. Each String filter becomes a comparison on its field without lower-casing. Every
 * other value type becomes "(true = true)". AND joins each pair of neighbouring items, so the
 * clause count always equals the item count.
 */
using System;
using System.Linq;
using System.Text;
using GalmeRo.BusinessLogic.Specifications;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Specifications.Audit;

public static class AuditListExpressionTextBuilder {
    public static string GetCustomFilterString(AuditListFilter filter, int clientTimeZoneOffset) {
        var customFilterItems = filter.CustomFilters.Where(w => w.FieldId != "LockoutEnabled").ToList();
        var filterStringBuilder = new StringBuilder();

        for (var i = 0; i < customFilterItems.Count; i++) {
            var item = customFilterItems[i];

            switch (item.ValueType) {
                case FilterValueTypes.String:
                    // A field id that fails the check stops the whole build with an
                    // ArgumentException instead of skipping the item.
                    if (!IsValidFieldId(item.FieldId)) {
                        throw new ArgumentException($"Invalid filter field identifier '{item.FieldId}'.", nameof(filter));
                    }

                    string escapedValue = null;

                    // A null or empty value leaves escapedValue null, which interpolates as
                    // nothing, so the value is written as an empty quoted string.
                    if (!string.IsNullOrEmpty(item.Value)) {
                        escapedValue = ExpressionTextBuilder.EscapeStringForExpression(item.Value);
                    }

                    if (item.ConditionOperator == FilterConditions.DoesNotContain) {
                        filterStringBuilder.Append($"(string.IsNullOrEmpty({item.FieldId}) || !{item.FieldId}.Contains(\"{escapedValue}\"))");
                    }
                    else if (item.ConditionOperator == FilterConditions.NotEqual) {
                        filterStringBuilder.Append($"(string.IsNullOrEmpty({item.FieldId}) || {item.FieldId} != \"{escapedValue}\")");
                    }
                    else {
                        filterStringBuilder.Append($"({item.FieldId} != null && {item.FieldId}.{item.ConditionOperator}(\"{escapedValue}\"))");
                    }

                    break;

                case FilterValueTypes.Undefined:
                case FilterValueTypes.DateTime:
                case FilterValueTypes.Number:
                case FilterValueTypes.Boolean:
                case FilterValueTypes.SelectOneOf:
                default:
                    filterStringBuilder.Append("(true = true)");

                    break;
            }

            if (i < customFilterItems.Count - 1) {
                filterStringBuilder.Append(" AND ");
            }
        }

        return filterStringBuilder.ToString();
    }

    /// <summary>
    /// Accepts an id that starts with a letter or underscore and continues with letters, digits,
    /// underscores or dots, e.g. Target.Name passes and 1Name fails; null and empty fail.
    /// </summary>
    private static bool IsValidFieldId(string fieldId) {
        return !string.IsNullOrEmpty(fieldId)
               && (char.IsLetter(fieldId[0]) || fieldId[0] == '_')
               && fieldId.All(c => char.IsLetterOrDigit(c) || c == '_' || c == '.');
    }
}
