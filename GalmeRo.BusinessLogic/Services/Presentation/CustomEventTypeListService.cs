/*
 * Lists custom event types for a filterable, sortable, paged view, and loads a single type by id,
 * both through the master database factory. ListAsync runs two separate queries. The first counts
 * every row that matches the filter. The second applies the same filters, then orders, pages and
 * projects the rows into list items. The second query uses the captured count, so the result
 * carries the total across all pages rather than the size of one page. MapSortingField turns
 * client sort keys into entity property paths for the ordering.
 */
using Microsoft.EntityFrameworkCore;
using GalmeRo.BusinessLogic.Abstractions.Services.EventHandling;
using GalmeRo.BusinessLogic.Specifications;
using GalmeRo.BusinessLogic.Specifications.CustomEventTypes;
using GalmeRo.Common.Filters;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.ViewModels.Lists;
using GalmeRo.EventHandling.Core.Data.Models;

namespace GalmeRo.BusinessLogic.Services.Presentation;

public sealed class CustomEventTypeListService : ICustomEventTypeListService
{
    private readonly IMasterDatabaseFactory _databaseFactory;

    public CustomEventTypeListService(IMasterDatabaseFactory databaseFactory)
    {
        _databaseFactory = databaseFactory;
    }

    public async Task<CustomEventType> GetByIdAsync(long id, CancellationToken cancellationToken = default)
    {
        return await _databaseFactory.GetByIdAsync<CustomEventType>(id, cancellationToken: cancellationToken);
    }

    public async Task<ListItemsResult<EventTypeListItem>> ListAsync(
        EventTypeListFilter filter,
        ListSortingModel[] sorters,
        int skip,
        int take,
        CancellationToken cancellationToken = default)
    {
        // This count query must apply the same filters as the page query below, or the total will
        // disagree with the rows that are listed.
        var totalCount = await _databaseFactory.QueryAsync<CustomEventType, int>(async query =>
        {
            var filteredQueryable = query.AsQueryable();

            var customFilterExpression =
                EventTypeListExpressionTextBuilder.GetCustomFilterString(filter);
            // A null or empty custom filter string adds no condition; otherwise it is applied as a
            // text-based predicate before the specification expression.
            if (!string.IsNullOrEmpty(customFilterExpression))
            {
                filteredQueryable = filteredQueryable.Where(customFilterExpression);
            }

            filteredQueryable = filteredQueryable.Where(EventTypeListFilterSpecification.ToExpression(filter));

            return await filteredQueryable.CountAsync(cancellationToken);
        });

        return await _databaseFactory.QueryAsync<CustomEventType, ListItemsResult<EventTypeListItem>>(async query =>
        {
            var filteredQueryable = query.AsQueryable();

            var customFilterExpression =
                EventTypeListExpressionTextBuilder.GetCustomFilterString(filter);
            if (!string.IsNullOrEmpty(customFilterExpression))
            {
                filteredQueryable = filteredQueryable.Where(customFilterExpression);
            }

            filteredQueryable = filteredQueryable.Where(EventTypeListFilterSpecification.ToExpression(filter));

            // With no sorters, the newest rows come first, which also gives Skip and Take a
            // defined order.
            if (sorters == null || sorters.Length == 0)
            {
                filteredQueryable = filteredQueryable.OrderByDescending(x => x.CreatedOn);
            }
            else
            {
                filteredQueryable = filteredQueryable.OrderBy(sorters.ToOrdering(MapSortingField));
            }

            // The projection turns a null Description or a missing AccessGroup into an empty
            // string, so these list item fields never hold null; for example, a type with no
            // access group shows AccessGroup as empty.
            var items = await filteredQueryable
                .Skip(skip)
                .Take(take)
                .Select(e => new EventTypeListItem
                {
                    Id = e.Id,
                    Name = e.Name,
                    DisplayName = e.DisplayName,
                    Category = e.Category.ToString(),
                    Description = e.Description ?? string.Empty,
                    IsActive = e.IsActive,
                    AccessGroup = e.AccessGroup != null ? e.AccessGroup.Name : string.Empty,
                    CreatedOn = e.CreatedOn,
                    CreatedBy = e.CreatedBy,
                    ServiceField = string.Empty
                })
                .ToListAsync(cancellationToken);

            return new ListItemsResult<EventTypeListItem>(items, totalCount);
        });
    }

    private string MapSortingField(string field)
    {
        var mappings = new Dictionary<string, string>
        {
            { "name", nameof(CustomEventType.Name) },
            { "displayName", nameof(CustomEventType.DisplayName) },
            { "category", nameof(CustomEventType.Category) },
            { "description", nameof(CustomEventType.Description) },
            { "isActive", nameof(CustomEventType.IsActive) },
            { "accessGroup", nameof(CustomEventType.AccessGroup) + ".Name" },
            { "createdOn", nameof(CustomEventType.CreatedOn) },
            { "createdBy", nameof(CustomEventType.CreatedBy) }
        };

        // Unknown keys pass through unchanged, so a key that already matches a property name, such
        // as "Name", still sorts; "accessGroup" becomes the navigation path "AccessGroup.Name".
        return mappings.TryGetValue(field, out var mapped) ? mapped : field;
    }
}
