/*
 * Turns the custom filters of a work queue list into one text predicate. Each clause's shape comes
 * from the filter's value type and, for selects, from whether the filter element names a known
 * enum type, the AccessGroup field or some other field. A clause is written first and its
 * separator inserted afterwards, so filters that add nothing leave no stray joiner. Filters with
 * an unparsable value, a field id that fails the plain check, or an unhandled value type are
 * skipped.
 */
namespace GalmeRo.BusinessLogic.Specifications.Works;

using Common;
using Common.Constants;
using Common.Enums;
using Common.Filters.Models.Filters;
using Common.Models;
using Common.Models.Enums;
using Common.ViewModels;
using Common.ViewModels.Lists;
using System.Text;

/// <summary>
/// Builds dynamic LINQ text from the custom filters of a work queue list; the clauses are joined
/// with " &amp;&amp; " between them.
/// </summary>
public static class WorkQueueListExpressionTextBuilder
{
    public static string GetCustomFilterString(WorkQueueListFilter filter)
    {
        var customFilters = filter.CustomFilters.Where(w => w.FieldId != "LockoutEnabled").ToList();
        var filterString = new StringBuilder();

        // These are gathered by reflection on every call: the names of enum types in AgentAction's
        // assembly that sit in the namespace of AgentAction, DependencyType or LogLevel.
        var enums = typeof(AgentAction).Assembly.GetTypes()
            .Where(x => x.IsEnum && (x.Namespace == typeof(AgentAction).Namespace
                || x.Namespace == typeof(DependencyType).Namespace
                || x.Namespace == typeof(LogLevel).Namespace))
            .Select(x => x.Name).ToList();

        // This marks the start of the latest clause, whose separator is inserted once a later pass
        // sees that it was written after earlier text. Clauses A, B and C grow the text as A, AB,
        // A && B, A && BC, then A && B && C.
        var clauseStart = 0;
        for (var i = 0; i < customFilters.Count; i++)
        {
            if (clauseStart > 0 && filterString.Length > clauseStart)
                filterString.Insert(clauseStart, " && ");
            clauseStart = filterString.Length;

            var item = customFilters[i];

            // A skipped item sets clauseStart to the current length without writing anything, so
            // no separator follows for it.
            if (!ExpressionTextBuilder.IsPlainFieldId(item.FieldId))
                continue;

            switch (item.ValueType)
            {
                case FilterValueTypes.Select:
                    {
                        // Enum handling applies when the filter element's name equals one of the
                        // gathered enum type names.
                        if (item.FilterElement is not null)
                            if (enums.Contains(item.FilterElement.ToString()!))
                            {
                                // Branches are tried in order: an integer is written as a raw
                                // number, NotActive on Status as a null test, and anything else as
                                // an escaped quoted string.
                                if (int.TryParse(item.Value, out _))
                                {
                                    filterString.Append(item.FieldId + " = " + item.Value);
                                }
                                else if (item.FilterElement == FilterElements.Status && item.Value == "NotActive")
                                {
                                    filterString.Append(item.FieldId + "== null");
                                }
                                else
                                {
                                    filterString.Append(item.FieldId + " = \"" + ExpressionTextBuilder.EscapeStringForExpression(item.Value ?? string.Empty) + "\"");
                                }

                                continue;
                            }

                        // AccessGroup selects match on AccessGroupId and need a numeric value;
                        // otherwise nothing is written.
                        if (item.FieldId == nameof(WorkQueueListItem.AccessGroup))
                        {
                            if (long.TryParse(item.Value, out var accessGroupId))
                            {
                                filterString.Append(
                                    nameof(WorkQueueViewModel.AccessGroupId)
                                    + $" != null && {nameof(WorkQueueViewModel.AccessGroupId)} = "
                                    + accessGroupId);
                            }
                            continue;
                        }

                        // Any other select compares the navigated field's Id with a numeric value,
                        // as in X.Id != null && X.Id = 7, and a non-numeric value writes nothing.
                        if (long.TryParse(item.Value, out var elementId))
                        {
                            filterString.Append($"{item.FieldId}.Id != null && {item.FieldId}.Id = {elementId}");
                        }
                        continue;
                    }

                case FilterValueTypes.SelectOrString:
                    {
                        if (item.Value == null)
                            continue;

                        var escapedValue = ExpressionTextBuilder.EscapeStringForExpression(item.Value);
                        // Only AccessGroup sets this prefix. For any other field it stays empty,
                        // so the text names bare Id and Name members.
                        var idProperty = string.Empty;

                        if (item.FieldId == nameof(WorkQueueListItem.AccessGroup))
                        {
                            idProperty = nameof(WorkQueueListItem.AccessGroup);
                        }

                        // Equality needs a numeric id; otherwise nothing is written.
                        if (item.ConditionOperator == FilterConditions.Equals)
                        {
                            if (long.TryParse(item.Value, out var nameId))
                            {
                                filterString.Append($"({idProperty}Id != null && {idProperty}Id = {nameId})");
                            }
                            continue;
                        }

                        // NotEqual and DoesNotContain keep rows whose name is null.
                        if (item.ConditionOperator == FilterConditions.NotEqual)
                        {
                            filterString.Append($"({idProperty}Name == null || {idProperty}Name != \"{escapedValue}\")");
                            continue;
                        }

                        if (item.ConditionOperator == FilterConditions.DoesNotContain)
                        {
                            filterString.Append($"({idProperty}Name == null || !{idProperty}Name.Contains(\"{escapedValue}\"))");
                            continue;
                        }

                        // Other operators are called as a method on the non-null Name member.
                        filterString.Append($"({idProperty}Name != null && {idProperty}Name.{item.ConditionOperator}(\"{escapedValue}\"))");
                        continue;
                    }

                case FilterValueTypes.String:
                    {
                        if (item.Value == null)
                            continue;

                        var escapedValue = ExpressionTextBuilder.EscapeStringForExpression(item.Value);

                        // Negative operators treat a null or empty field as a match, and the
                        // others call the operator as a method on a non-null field.
                        if (item.ConditionOperator == FilterConditions.DoesNotContain)
                        {
                            filterString.Append($"(string.IsNullOrEmpty({item.FieldId}) || !{item.FieldId}.Contains(\"{escapedValue}\"))");
                            continue;
                        }

                        if (item.ConditionOperator == FilterConditions.NotEqual)
                        {
                            filterString.Append($"(string.IsNullOrEmpty({item.FieldId}) || {item.FieldId} != \"{escapedValue}\")");
                            continue;
                        }

                        filterString.Append($"({item.FieldId} != null && {item.FieldId}.{item.ConditionOperator}(\"{escapedValue}\"))");

                        continue;
                    }

                case FilterValueTypes.SelectOneOf:
                    // Licenses are matched when any linked license has the given id; one-of
                    // filters on other fields are ignored.
                    if (item.FieldId == nameof(WorkQueueViewModel.Licenses) && long.TryParse(item.Value, out var oneOfId))
                    {
                        filterString.Append($"{item.FieldId}.Any(it.Id == {oneOfId})");
                    }
                    continue;
                default:
                    continue;
            }
        }

        // The last clause written gets its separator here, because the loop adds one only when the
        // following iteration starts.
        if (clauseStart > 0 && filterString.Length > clauseStart)
            filterString.Insert(clauseStart, " && ");

        return filterString.ToString();
    }
}
