/*
 * Builds a text predicate for the event type list from the custom filters that pass
 * ExpressionTextBuilder.IsPlainFieldId. String filters become comparisons on the field. Select
 * filters become an enum value test, an access group id test or a reference id test, depending on
 * the filter element and field id. Items that produce no text are dropped, and AND is inserted
 * only between clauses that were produced.
 */
using System;
using System.Linq;
using System.Text;
using GalmeRo.BusinessLogic.Specifications;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Enums;
using GalmeRo.EventHandling.Abstractions.Enums;

namespace GalmeRo.BusinessLogic.Specifications.CustomEventTypes;

public static class EventTypeListExpressionTextBuilder {
    public static string GetCustomFilterString(EventTypeListFilter filter) {
        var customFilterItems = filter.CustomFilters.Where(w => ExpressionTextBuilder.IsPlainFieldId(w.FieldId)).ToList();
        var filterStringBuilder = new StringBuilder();

        // Collects, by reflection on each call, the names of every enum type declared in
        // EventCategory's assembly and namespace. A Select filter whose FilterElement name is in
        // this list is treated as an enum comparison.
        var categoryEnumNames = typeof(EventCategory).Assembly
            .GetTypes()
            .Where(x => x.IsEnum && x.Namespace == typeof(EventCategory).Namespace)
            .Select(x => x.Name)
            .ToList();

        for (var i = 0; i < customFilterItems.Count; i++) {
            var item = customFilterItems[i];
            var clauseStart = filterStringBuilder.Length;

            switch (item.ValueType) {
                case FilterValueTypes.String:
                    if (item.Value != null) {
                        var escapedValue = ExpressionTextBuilder.EscapeStringForExpression(item.Value);
                        if (item.ConditionOperator == FilterConditions.DoesNotContain) {
                            filterStringBuilder.Append($"(string.IsNullOrEmpty({item.FieldId}) || !{item.FieldId}.Contains(\"{escapedValue}\"))");
                        }
                        else if (item.ConditionOperator == FilterConditions.NotEqual) {
                            filterStringBuilder.Append($"(string.IsNullOrEmpty({item.FieldId}) || {item.FieldId} != \"{escapedValue}\")");
                        }
                        else {
                            filterStringBuilder.Append($"({item.FieldId} != null && {item.FieldId}.{item.ConditionOperator}(\"{escapedValue}\"))");
                        }
                    }

                    break;

                case FilterValueTypes.Select:
                    if (item.FilterElement.HasValue && categoryEnumNames.Contains(item.FilterElement.ToString()!)) {
                        // An integer value is written bare, e.g. Category = 3; otherwise it is
                        // escaped and quoted.
                        if (int.TryParse(item.Value, out _)) {
                            filterStringBuilder.Append($"{item.FieldId} = {item.Value}");
                        }
                        else {
                            filterStringBuilder.Append($"{item.FieldId} = \"{ExpressionTextBuilder.EscapeStringForExpression(item.Value ?? string.Empty)}\"");
                        }
                    }
                    else if (item.FieldId == "AccessGroup") {
                        // AccessGroup is matched on the AccessGroupId column and any other Select
                        // field X on X.Id; values that do not parse as long add nothing.
                        if (long.TryParse(item.Value, out var accessGroupId)) {
                            filterStringBuilder.Append($"AccessGroupId != null && AccessGroupId = {accessGroupId}");
                        }
                    }
                    else if (long.TryParse(item.Value, out var refId)) {
                        filterStringBuilder.Append($"{item.FieldId}.Id != null && {item.FieldId}.Id = {refId}");
                    }

                    break;
            }

            // AND goes in front of this clause only when it added text and an earlier clause
            // exists.
            if (filterStringBuilder.Length > clauseStart && clauseStart > 0) {
                filterStringBuilder.Insert(clauseStart, " AND ");
            }
        }

        return filterStringBuilder.ToString();
    }
}
