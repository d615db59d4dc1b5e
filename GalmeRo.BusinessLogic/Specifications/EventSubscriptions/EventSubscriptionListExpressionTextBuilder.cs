/*
 * Turns an event subscription list filter's custom filter items into the text of one dynamic
 * predicate, joining with AND the clauses of the items that produce text. EnsureValidFieldId
 * checks each field id, and RequireIdValue checks each id written without quotes; a bad item
 * throws ArgumentException and no text is returned. Select items map entity types to message type
 * names and action types to handler numbers. String and SelectOrString items build text
 * comparisons that take null into account.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Enums;
using GalmeRo.EventHandling.Abstractions.Enums;
using GalmeRo.EventHandling.Contracts.Models;
using GalmeRo.EventHandling.Abstractions.Models.Messages;

namespace GalmeRo.BusinessLogic.Specifications.EventSubscriptions;

public static class EventSubscriptionListExpressionTextBuilder
{
    public static string GetCustomFilterString(EventSubscriptionListFilter filter)
    {
        List<CustomFilterItem> filterItems = filter.CustomFilters.ToList();
        StringBuilder sb = new();
        List<string> enumTypes = typeof(EventHandlerTypes)
            .Assembly
            .GetTypes()
            .Where(x => x.IsEnum && x.Namespace == typeof(EventHandlerTypes).Namespace)
            .Select(x => x.Name)
            .ToList();

        for (int i = 0; i < filterItems.Count; i++)
        {
            CustomFilterItem filterItem = filterItems[i];
            // This check runs before the switch, so an invalid field id throws even for value
            // types that would add no clause.
            EnsureValidFieldId(filterItem.FieldId);
            int clauseStart = sb.Length;
            switch (filterItem.ValueType)
            {
                case FilterValueTypes.Select:
                    // Enum.TryParse accepts member names and numeric strings. Work, Workflow and
                    // DataQueue map to the names of their state-changed message classes, and any
                    // other parsed value throws ArgumentOutOfRangeException. A value that fails to
                    // parse falls through to the branches below.
                    if (filterItem.FilterElement == FilterElements.EventType &&
                        Enum.TryParse<ObservableEntityTypes>(filterItem.Value, out ObservableEntityTypes entityType))
                    {
                        string eventMessageTypeName = entityType switch
                        {
                            ObservableEntityTypes.Work => nameof(WorkStateChangedMessage),
                            ObservableEntityTypes.Workflow => nameof(WorkflowStateChangedMessage),
                            ObservableEntityTypes.DataQueue => nameof(DataQueueStateChangedMessage),
                            _ => throw new ArgumentOutOfRangeException(nameof(entityType), entityType, null)
                        };

                        sb.Append($"EventMessageTypeName = \"{eventMessageTypeName}\"");
                    }
                    else if (filterItem.FilterElement == FilterElements.HandlerType &&
                             Enum.TryParse<EventHandlerActionTypes>(filterItem.Value, out EventHandlerActionTypes handlerType))
                    {
                        // Uses the same mapping as
                        // EventSubscriptionListHandlerTypeFilterSpecification: Action becomes
                        // StartWorkItem and Workflow becomes StartWorkflow, written as their
                        // integer values.
                        int handlerTypeValue = handlerType switch
                        {
                            EventHandlerActionTypes.Action => (int)EventHandlerTypes.StartWorkItem,
                            EventHandlerActionTypes.Workflow => (int)EventHandlerTypes.StartWorkflow,
                            _ => throw new ArgumentOutOfRangeException(nameof(handlerType), handlerType, null)
                        };

                        sb.Append($"HandlerType = {handlerTypeValue}");
                    }
                    else if (filterItem.FieldId == "AccessGroup")
                    {
                        // Example: the value 17 gives AccessGroupId != null && AccessGroupId = 17;
                        // a null or empty value throws from RequireIdValue.
                        sb.Append($"AccessGroupId != null && AccessGroupId = {RequireIdValue(filterItem.Value)}");
                    }
                    else
                    {
                        // Any other Select field is compared through its Id member, e.g. field F
                        // with value 5 gives F.Id != null && F.Id = 5.
                        sb.Append($"{filterItem.FieldId}.Id != null && {filterItem.FieldId}.Id = {RequireIdValue(filterItem.Value)}");
                    }

                    break;
                case FilterValueTypes.String:
                    if (filterItem.Value != null)
                    {
                        string value = ExpressionTextBuilder.EscapeStringForExpression(filterItem.Value);
                        // DoesNotContain and NotEqual also let rows with a null or empty field
                        // through; any other operator's name becomes the method called on the
                        // field.
                        if (filterItem.ConditionOperator == FilterConditions.DoesNotContain)
                        {
                            sb.Append($"(string.IsNullOrEmpty({filterItem.FieldId}) || !{filterItem.FieldId}.Contains(\"{value}\"))");
                        }
                        else if (filterItem.ConditionOperator == FilterConditions.NotEqual)
                        {
                            sb.Append($"(string.IsNullOrEmpty({filterItem.FieldId}) || {filterItem.FieldId} != \"{value}\")");
                        }
                        else
                        {
                            sb.Append($"({filterItem.FieldId} != null && {filterItem.FieldId}.{filterItem.ConditionOperator}(\"{value}\"))");
                        }
                    }

                    break;
                case FilterValueTypes.SelectOrString:
                    if (filterItem.Value != null)
                    {
                        string value = ExpressionTextBuilder.EscapeStringForExpression(filterItem.Value);
                        // Name gets an empty prefix, so its clauses address the row's own Id and
                        // Name columns; any other field F addresses FId and FName.
                        string fieldId = filterItem.FieldId == "Name" ? string.Empty : filterItem.FieldId;

                        // Example: Equals on Name with the value 42 gives (Id != null && Id = 42).
                        if (filterItem.ConditionOperator == FilterConditions.Equals && filterItem.FieldId == "Name")
                        {
                            sb.Append($"({fieldId}Id != null && {fieldId}Id = {RequireIdValue(filterItem.Value)})");
                        }
                        else if (filterItem.ConditionOperator == FilterConditions.Equals)
                        {
                            // AuthorId is compared with the escaped value in quotes. For other
                            // fields the value must be id-shaped and is written without quotes.
                            sb.Append(fieldId == "Author"
                                ? $"({fieldId}Id != null && {fieldId}Id = \"{value}\")"
                                : $"({fieldId}Id != null && {fieldId}Id = {RequireIdValue(filterItem.Value)})");
                        }
                        else if (filterItem.ConditionOperator == FilterConditions.NotEqual)
                        {
                            // NotEqual and DoesNotContain compare by name and keep rows that have
                            // no name; other operators are called by name as a method on the name
                            // column.
                            sb.Append($"({fieldId}Name == null || {fieldId}Name != \"{value}\")");
                        }
                        else if (filterItem.ConditionOperator == FilterConditions.DoesNotContain)
                        {
                            sb.Append($"({fieldId}Name == null || !{fieldId}Name.Contains(\"{value}\"))");
                        }
                        else
                        {
                            sb.Append($"({fieldId}Name != null && {fieldId}Name.{filterItem.ConditionOperator}(\"{value}\"))");
                        }
                    }

                    break;
            }

            // AND goes before a clause only when earlier text exists and this item wrote
            // something.
            if (clauseStart > 0 && sb.Length > clauseStart)
            {
                sb.Insert(clauseStart, " AND ");
            }
        }

        return sb.ToString();
    }

    /// <summary>
    /// Null and empty field ids pass. Otherwise only letters, digits, underscores and dots are
    /// allowed, e.g. Author.Name passes and Name) throws.
    /// </summary>
    private static void EnsureValidFieldId(string fieldId)
    {
        if (!string.IsNullOrEmpty(fieldId) && !fieldId.All(c => char.IsLetterOrDigit(c) || c == '_' || c == '.'))
        {
            throw new ArgumentException("Filter field id is not a valid member name.", nameof(fieldId));
        }
    }

    /// <summary>
    /// Checks values that are written into the text without quotes: they must be non-empty and
    /// contain only letters, digits and hyphens. For example, 42 passes, while 1 OR 1 throws
    /// because of its spaces.
    /// </summary>
    private static string RequireIdValue(string value)
    {
        if (string.IsNullOrEmpty(value) || !value.All(c => char.IsLetterOrDigit(c) || c == '-'))
        {
            throw new ArgumentException("Filter value is not a valid identifier.", nameof(value));
        }

        return value;
    }
}
