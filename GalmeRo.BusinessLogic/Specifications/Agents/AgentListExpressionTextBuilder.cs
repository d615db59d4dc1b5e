/*
 * Builds a text predicate for the agent list from its custom filters, skipping LockoutEnabled and
 * field ids that ExpressionTextBuilder.IsPlainFieldId rejects. A field X is read as the column
 * pair XId and XName, so SelectOrString filters choose between an id match and a lower-cased name
 * comparison. String and SelectOneOf filters work as in the facade list builder, except that the
 * host is matched through HostId. Other value types add no text.
 */
using System;
using System.Linq;
using System.Text;
using GalmeRo.BusinessLogic.Specifications;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Specifications.Agents;

public static class AgentListExpressionTextBuilder {
    public static string GetCustomFilterString(AgentListFilter filter) {
        var customFilterItems = filter.CustomFilters.Where(w => w.FieldId != "LockoutEnabled" && ExpressionTextBuilder.IsPlainFieldId(w.FieldId)).ToList();
        var filterStringBuilder = new StringBuilder();

        for (var i = 0; i < customFilterItems.Count; i++) {
            var item = customFilterItems[i];
            var clauseStart = filterStringBuilder.Length;

            switch (item.ValueType) {
                case FilterValueTypes.SelectOrString:
                    if (item.Value != null) {
                        var escapedValue = ExpressionTextBuilder.EscapeStringForExpression(item.Value);

                        // The field Agent maps to the row's own Id and Name; any other field X
                        // maps to XId and XName, e.g. Host gives HostId and HostName.
                        var idFieldName = item.FieldId is "Agent"
                            ? "Id"
                            : item.FieldId + "Id";

                        var nameFieldName = item.FieldId is "Agent"
                            ? "Name"
                            : item.FieldId + "Name";

                        // Equals matches by id only when the value parses as long, so "12" on Host
                        // gives (HostId != null && HostId = 12); a non-numeric value adds nothing.
                        // Other operators compare names.
                        if (item.ConditionOperator is FilterConditions.Equals) {
                            if (long.TryParse(item.Value, out var id)) {
                                filterStringBuilder.Append($"({idFieldName} != null && {idFieldName} = {id})");
                            }
                        }
                        else if (item.ConditionOperator is FilterConditions.NotEqual) {
                            // Negative conditions keep rows whose name is null, so an unset
                            // relation counts as not equal and not containing.
                            filterStringBuilder.Append($"({nameFieldName} == null || {nameFieldName}.ToLower() != \"{escapedValue}\".ToLower())");
                        }
                        else if (item.ConditionOperator is FilterConditions.DoesNotContain) {
                            filterStringBuilder.Append($"({nameFieldName} == null || !{nameFieldName}.ToLower().Contains(\"{escapedValue}\".ToLower()))");
                        }
                        else {
                            // The operator's enum name is called as a method on the lower-cased
                            // name, e.g. StartsWith gives Name.ToLower().StartsWith(...).
                            filterStringBuilder.Append($"({nameFieldName} != null && {nameFieldName}.ToLower().{item.ConditionOperator}(\"{escapedValue}\".ToLower()))");
                        }
                    }

                    break;

                case FilterValueTypes.String:
                    if (item.Value != null) {
                        var escapedValue = ExpressionTextBuilder.EscapeStringForExpression(item.Value);

                        // Rows whose field is null or empty pass both negative conditions.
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
                        case nameof(AgentCustomQueryResultItem.AgentGroups):
                            if (long.TryParse(item.Value, out var agentGroupId)) {
                                filterStringBuilder.Append($"{item.FieldId}.Any(Id == {agentGroupId})");
                            }

                            break;

                        case "Host":
                            // Host is matched on the HostId column, not on Host.Id as in the
                            // facade builder.
                            var fieldName = $"{item.FieldId}Id";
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
            }

            // AND is inserted only between clauses that were actually written, so skipped items
            // leave no stray joins.
            if (filterStringBuilder.Length > clauseStart && clauseStart > 0) {
                filterStringBuilder.Insert(clauseStart, " AND ");
            }
        }

        return filterStringBuilder.ToString();
    }
}
