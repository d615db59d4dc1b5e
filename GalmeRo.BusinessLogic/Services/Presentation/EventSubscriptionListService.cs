/*
 * Serves event subscriptions as a paged list or as a stream, and lets callers switch a
 * subscription's active flag. ListAsync and StreamAsync both get their rows from BuildQuery.
 * BuildQuery layers a text filter, the filter object's own expression and an ordering onto the
 * rows from the query provider. MapItem then turns each row into a display item. Status changes go
 * straight to the event subscription service and never touch the list query.
 */
using Microsoft.EntityFrameworkCore;
using GalmeRo.Common.Filters;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.EventHandling.Abstractions.Enums;

namespace GalmeRo.BusinessLogic.Services.Presentation
{
    using GalmeRo.BusinessLogic.Abstractions.Services.EventHandling;
    using GalmeRo.BusinessLogic.Specifications;
    using GalmeRo.Common.Filters.Models.Paging;
    using GalmeRo.Common.Infrastructure;
    using GalmeRo.Common.Infrastructure.CustomQueries;
    using GalmeRo.Common.Models.CustomQueryModels;
    using GalmeRo.Common.ViewModels.Lists;
    using GalmeRo.EventHandling.Abstractions.Services;
    using GalmeRo.Workflows.Contracts.Models;
    using Specifications.EventSubscriptions;

    public sealed class EventSubscriptionListService : IEventSubscriptionListService
    {
        /// <summary>
        /// Supplies the query provider to both list paths, through RunCustomQueryAsync and
        /// StreamCustomQueryAsync.
        /// </summary>
        private readonly IMasterDatabaseFactory _databaseFactory;

        private readonly IEventSubscriptionService _eventSubscriptionService;

        public EventSubscriptionListService(IMasterDatabaseFactory databaseFactory, IEventSubscriptionService eventSubscriptionService)
        {
            _databaseFactory = databaseFactory;
            _eventSubscriptionService = eventSubscriptionService;
        }

        /// <summary>
        /// The count runs on the full filtered query before Skip and Take, so totalCount is every
        /// match and not the page size. For example, 57 matches with skip 50 and take 20 give 7
        /// items and a totalCount of 57. The page is materialized first and mapped with MapItem
        /// afterwards.
        /// </summary>
        public async Task<ListItemsResult<EventSubscriptionListItem>> ListAsync(EventSubscriptionListFilter filter, ListSortingModel[] sorters, int skip, int take, CancellationToken cancellationToken = default)
        {
            return await _databaseFactory.RunCustomQueryAsync<EventSubscriptionCustomQueryResultItem, ListItemsResult<EventSubscriptionListItem>>(
                async queryProvider =>
                {
                    var query = BuildQuery(filter, sorters, queryProvider);

                    var totalCount = await query.CountAsync(cancellationToken);

                    return new ListItemsResult<EventSubscriptionListItem>(
                        (await query.Skip(skip).Take(take).ToListAsync(cancellationToken)).Select(MapItem).ToList(),
                        totalCount);
                });
        }

        /// <summary>
        /// Uses the same query as ListAsync, with no paging or counting. MapItem is applied to each
        /// row as the caller enumerates the sequence.
        /// </summary>
        public IAsyncEnumerable<EventSubscriptionListItem> StreamAsync(EventSubscriptionListFilter filter, ListSortingModel[] sorters)
        {
            return _databaseFactory.StreamCustomQueryAsync<EventSubscriptionCustomQueryResultItem, EventSubscriptionListItem>(
                queryProvider =>
                    BuildQuery(filter, sorters, queryProvider)
                        .Select(x => MapItem(x))
                        .AsAsyncEnumerable());
        }

        public async Task SetStatusAsync(long subscriptionId, bool isActive, CancellationToken cancellationToken = default)
        {
            await _eventSubscriptionService.SetStatusAsync(subscriptionId, isActive, cancellationToken);
        }

        /// <summary>
        /// A null Description or AccessGroupName becomes an empty string, and ServiceField is
        /// always empty. HandlerType is cast to EventHandlerTypes and rendered by member name; a
        /// value with no matching member renders as its number.
        /// </summary>
        private static EventSubscriptionListItem MapItem(EventSubscriptionCustomQueryResultItem item)
        {
            return new EventSubscriptionListItem
            {
                Id = item.Id,
                Name = item.Name,
                Description = item.Description ?? string.Empty,
                Author = item.AuthorName,
                EventType = item.EventMessageTypeName,
                ObservableEntityId = item.ObservableEntityId,
                ObservableEntityStatusName = ToObservableEntityStatus(item),
                AccessGroup = item.AccessGroupName ?? string.Empty,
                IsActive = item.IsActive,
                HandlerType = ((EventHandlerTypes)item.HandlerType).ToString(),
                HandlerEntityId = item.ActionEntityId,
                CreatedOn = item.CreatedOn,
                ModifiedOn = item.ModifiedOn,
                ServiceField = string.Empty
            };
        }

        /// <summary>
        /// The message type name decides which enum names ObservableEntityStatus: a
        /// WorkStateChangedMessage row reads it as WorkStatus, a WorkflowStateChangedMessage row as
        /// WorkflowStatuses, and a DataQueueStateChangedMessage row as DataQueueStatus. A null
        /// status, or any other message type, yields an empty string.
        /// </summary>
        private static string ToObservableEntityStatus(EventSubscriptionCustomQueryResultItem item)
        {
            return item.EventMessageTypeName switch
            {
                "WorkStateChangedMessage" => item.ObservableEntityStatus is { } status ? ((Common.Models.Enums.WorkStatus)status).ToString() : string.Empty,
                "WorkflowStateChangedMessage" => item.ObservableEntityStatus is { } status ? ((WorkflowStatuses)status).ToString() : string.Empty,
                "DataQueueStateChangedMessage" => item.ObservableEntityStatus is { } status ? ((Common.Models.Enums.DataQueueStatus)status).ToString() : string.Empty,
                _ => string.Empty
            };
        }

        private IQueryable<EventSubscriptionCustomQueryResultItem> BuildQuery(EventSubscriptionListFilter filter, ListSortingModel[] sorters, ICustomDataQueryProvider<EventSubscriptionCustomQueryResultItem> queryProvider)
        {
            var query = queryProvider.Query();

            // The builder's text filter is applied only when it is non-empty, and it is applied
            // ahead of the typed filter expression.
            var customFilter = EventSubscriptionListExpressionTextBuilder.GetCustomFilterString(filter);
            if (!string.IsNullOrEmpty(customFilter))
            {
                query = query.Where(customFilter);
            }

            // This call changes the caller's filter object, so it must run before ToExpression;
            // otherwise whatever it sets would be left out of the predicate.
            filter.UpdateAccessGroupFastFilterFromGlobalFilter();

            // Apply standard filters from EventSubscriptionListFilter
            query = query.Where(filter.ToExpression());

            // Apply sorting
            if (sorters == null || sorters.Length == 0)
            {
                // Without sorters, ordering by Id gives Skip and Take a defined row order instead
                // of whatever order the source returns.
                query = query.OrderBy(x => x.Id);
            }
            else
            {
                // Client field names go through MapSortingField before the ordering is built.
                query = query.OrderBy(sorters.ToOrdering(MapSortingField));
            }

            return query;
        }

        private string MapSortingField(string field)
        {
            // The table translates UI column names into result item property names, and names not
            // in it pass through unchanged. For example, "eventType" becomes
            // "EventMessageTypeName", while "name" stays "name". The table is rebuilt on each
            // call.
            var fieldMappings = new Dictionary<string, string>
            {
                ["eventType"] = "EventMessageTypeName",
                ["accessGroup"] = "AccessGroupName",
                ["author"] = "AuthorName"
            };

            return fieldMappings.TryGetValue(field, out var mappedField) ? mappedField : field;
        }
    }
}
