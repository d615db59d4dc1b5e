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
        var customFilterItems = filter.CustomFilters.Where(w => w.FieldId != "LockoutEnabled").ToList();
        var filterStringBuilder = new StringBuilder();

        for (var i = 0; i < customFilterItems.Count; i++) {
            var item = customFilterItems[i];

            switch (item.ValueType) {
                case FilterValueTypes.SelectOrString:
                    if (item.Value != null) {
                        var escapedValue = ExpressionTextBuilder.EscapeStringForExpression(item.Value);

                        var idFieldName = item.FieldId is "Agent"
                            ? "Id"
                            : item.FieldId + "Id";

                        var nameFieldName = item.FieldId is "Agent"
                            ? "Name"
                            : item.FieldId + "Name";

                        if (item.ConditionOperator is FilterConditions.Equals) {
                            filterStringBuilder.Append($"({idFieldName} != null && {idFieldName} = {item.Value})");
                        }
                        else if (item.ConditionOperator is FilterConditions.NotEqual) {
                            filterStringBuilder.Append($"({nameFieldName} == null || {nameFieldName}.ToLower() != \"{escapedValue}\".ToLower())");
                        }
                        else if (item.ConditionOperator is FilterConditions.DoesNotContain) {
                            filterStringBuilder.Append($"({nameFieldName} == null || !{nameFieldName}.ToLower().Contains(\"{escapedValue}\".ToLower()))");
                        }
                        else {
                            filterStringBuilder.Append($"({nameFieldName} != null && {nameFieldName}.ToLower().{item.ConditionOperator}(\"{escapedValue}\".ToLower()))");
                        }
                    }

                    break;

                case FilterValueTypes.String:
                    if (item.Value != null) {
                        var escapedValue = ExpressionTextBuilder.EscapeStringForExpression(item.Value);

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
                            filterStringBuilder.Append($"{item.FieldId}.Any(Id == {item.Value})");

                            break;

                        case "Host":
                            var fieldName = $"{item.FieldId}Id";
                            filterStringBuilder.Append($"({fieldName} != null && {fieldName} = {item.Value})");

                            break;

                        default:
                            filterStringBuilder.Append($"{item.FieldId}.Any(it == {item.Value})");

                            break;
                    }

                    break;
            }

            if (i < customFilterItems.Count - 1) {
                filterStringBuilder.Append(" AND ");
            }
        }

        return filterStringBuilder.ToString();
    }
}
