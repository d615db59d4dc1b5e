/*
 * Builds a text predicate for the agent facade list from its custom filters, skipping
 * LockoutEnabled and any field id that ExpressionTextBuilder.IsPlainFieldId rejects. String
 * filters become lower-cased, null-guarded comparisons. SelectOneOf filters become id matches on
 * agent groups, the host or another collection, and Number filters become equality tests. An item
 * that produces no text is dropped rather than padded.
 */
using System;
using System.Linq;
using System.Text;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Specifications.Agents;

public static class AgentFacadeListExpressionTextBuilder {
    public static string GetCustomFilterString(AgentFacadeListFilter filter) {
        // A null filter, a null list or an empty list gives an empty string.
        if (filter?.CustomFilters == null || !filter.CustomFilters.Any()) {
            return string.Empty;
        }

        var customFilterItems = filter.CustomFilters.Where(w => w.FieldId != "LockoutEnabled" && ExpressionTextBuilder.IsPlainFieldId(w.FieldId)).ToList();
        var filterStringBuilder = new StringBuilder();

        for (var i = 0; i < customFilterItems.Count; i++) {
            var item = customFilterItems[i];
            var clauseStart = filterStringBuilder.Length;

            switch (item.ValueType) {
                case FilterValueTypes.String:
                    if (item.Value != null) {
                        var escapedValue = GalmeRo.BusinessLogic.Specifications.ExpressionTextBuilder.EscapeStringForExpression(item.Value);

                        // Both sides are lower-cased, and the negative conditions also keep rows
                        // whose field is null or empty.
                        if (item.ConditionOperator == FilterConditions.DoesNotContain) {
                            filterStringBuilder.Append($"(string.IsNullOrEmpty({item.FieldId}) || !{item.FieldId}.ToLower().Contains(\"{escapedValue}\".ToLower()))");
                        }
                        else if (item.ConditionOperator == FilterConditions.NotEqual) {
                            filterStringBuilder.Append($"(string.IsNullOrEmpty({item.FieldId}) || {item.FieldId}.ToLower() != \"{escapedValue}\".ToLower())");
                        }
                        else {
                            filterStringBuilder.Append($"({item.FieldId} != null && {item.FieldId}.ToLower().{item.ConditionOperator}(\"{escapedValue}\".ToLower()))");
                        }
                    }

                    break;

                case FilterValueTypes.SelectOneOf:
                    switch (item.FieldId) {
                        case "AgentGroups":
                            // Values that do not parse as long add nothing; "7" gives
                            // AgentGroups.Any(Id == 7).
                            if (long.TryParse(item.Value, out var agentGroupId)) {
                                filterStringBuilder.Append($"{item.FieldId}.Any(Id == {agentGroupId})");
                            }

                            break;
                        case "Host":
                            var fieldName = $"{item.FieldId}.Id";
                            if (long.TryParse(item.Value, out var hostId)) {
                                filterStringBuilder.Append($"({fieldName} != null && {fieldName} = {hostId})");
                            }

                            break;
                        default:
                            if (long.TryParse(item.Value, out var oneOfId)) {
                                filterStringBuilder.Append($"{item.FieldId}.Any(it == {oneOfId})");
                            }
                            break;
                    }

                    break;

                case FilterValueTypes.Number:
                    // A value that parses as int is written bare, e.g. Count = 5; anything else,
                    // including a number beyond int range, is escaped and quoted.
                    if (int.TryParse(item.Value, out var _)) {
                        filterStringBuilder.Append($"{item.FieldId} = {item.Value}");
                    }
                    else {
                        filterStringBuilder.Append($"{item.FieldId} = \"{GalmeRo.BusinessLogic.Specifications.ExpressionTextBuilder.EscapeStringForExpression(item.Value ?? string.Empty)}\"");
                    }

                    break;
            }

            // AND is inserted at the clause start only when this item added text and something
            // came before, so clauses A, nothing, C give "A AND C".
            if (filterStringBuilder.Length > clauseStart && clauseStart > 0) {
                filterStringBuilder.Insert(clauseStart, " AND ");
            }
        }

        return filterStringBuilder.ToString();
    }
}
