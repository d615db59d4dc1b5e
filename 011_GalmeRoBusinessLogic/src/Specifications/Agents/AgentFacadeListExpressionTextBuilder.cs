using System;
using System.Linq;
using System.Text;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Specifications.Agents;

public static class AgentFacadeListExpressionTextBuilder {
    public static string GetCustomFilterString(AgentFacadeListFilter filter) {
        if (filter?.CustomFilters == null || !filter.CustomFilters.Any()) {
            return string.Empty;
        }

        var customFilterItems = filter.CustomFilters.Where(w => w.FieldId != "LockoutEnabled").ToList();
        var filterStringBuilder = new StringBuilder();

        for (var i = 0; i < customFilterItems.Count; i++) {
            var item = customFilterItems[i];

            switch (item.ValueType) {
                case FilterValueTypes.String:
                    if (item.Value != null) {
                        var escapedValue = GalmeRo.BusinessLogic.Specifications.ExpressionTextBuilder.EscapeStringForExpression(item.Value);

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
                            filterStringBuilder.Append($"{item.FieldId}.Any(Id == {item.Value})");

                            break;
                        case "Host":
                            var fieldName = $"{item.FieldId}.Id";
                            filterStringBuilder.Append($"({fieldName} != null && {fieldName} = {item.Value})");

                            break;
                        default:
                            filterStringBuilder.Append($"{item.FieldId}.Any(it == {item.Value})");
                            break;
                    }

                    break;

                case FilterValueTypes.Number:
                    if (int.TryParse(item.Value, out var _)) {
                        filterStringBuilder.Append($"{item.FieldId} = {item.Value}");
                    }
                    else {
                        filterStringBuilder.Append($"{item.FieldId} = \"{item.Value}\"");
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
