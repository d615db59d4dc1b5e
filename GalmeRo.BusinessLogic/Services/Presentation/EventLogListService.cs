/*
 * Returns one page of event log list rows together with the total number of rows that match a
 * filter. ListAsync runs two separate queries through the database factory, awaiting the count
 * before the page query. Both apply the same optional text predicate and the filter's expression.
 * Only the page query orders, pages and projects rows into list items. MapSortingField turns
 * client sort names into entity property paths.
 */
using Microsoft.EntityFrameworkCore;
using GalmeRo.BusinessLogic.Abstractions.Services.EventHandling;
using GalmeRo.BusinessLogic.Specifications;
using GalmeRo.BusinessLogic.Specifications.EventLogs;
using GalmeRo.Common.Filters;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.ViewModels.Lists;
using GalmeRo.EventHandling.Core.Data.Models;

namespace GalmeRo.BusinessLogic.Services.Presentation;

public sealed class EventLogListService : IEventLogListService
{
	private readonly IMasterDatabaseFactory _databaseFactory;

	public EventLogListService(IMasterDatabaseFactory databaseFactory)
	{
		_databaseFactory = databaseFactory;
	}

	public async Task<ListItemsResult<EventLogListItem>> ListAsync(
		EventLogListFilter filter,
		ListSortingModel[] sorters,
		int skip,
		int take,
		CancellationToken cancellationToken = default)
	{
		// The count ignores sorting and paging, so it is the total across all pages.
		var totalCount = await _databaseFactory.QueryAsync<EventLog, int>(async query =>
		{
			var dynamicQuery = query.AsQueryable();
			var customFilterString = EventLogListExpressionTextBuilder.GetCustomFilterString(filter);
			if (!string.IsNullOrEmpty(customFilterString))
			{
				// This predicate is skipped when the builder returns null or an empty string.
				dynamicQuery = dynamicQuery.Where(customFilterString);
			}

			dynamicQuery = dynamicQuery.Where(filter.ToExpression());
			return await dynamicQuery.CountAsync(cancellationToken);
		});

		return await _databaseFactory.QueryAsync<EventLog, ListItemsResult<EventLogListItem>>(async query =>
		{
			var dynamicQuery = query.AsQueryable();

			var customFilterString = EventLogListExpressionTextBuilder.GetCustomFilterString(filter);
			if (!string.IsNullOrEmpty(customFilterString))
			{
				dynamicQuery = dynamicQuery.Where(customFilterString);
			}

			dynamicQuery = dynamicQuery.Where(filter.ToExpression());

			// A null or empty sorters array falls back to newest first by CreatedOn.
			if (sorters is not null && sorters.Length > 0)
			{
				dynamicQuery = dynamicQuery.OrderBy(sorters.ToOrdering(MapSortingField));
			}
			else
			{
				dynamicQuery = dynamicQuery.OrderByDescending(x => x.CreatedOn);
			}

			// Paging runs after ordering, so skip 20 and take 10 return rows 21 to 30 of the
			// sorted result.
			var pagedQuery = dynamicQuery.Skip(skip).Take(take);

			// EventType falls back from the custom type's display name to the internal message
			// name, then to empty. RelatedEntity reads like "Order (42)" only when both type and
			// id are present.
			var items = await pagedQuery
				.Select(e => new EventLogListItem
				{
					Id = e.Id,
					EventType = e.CustomEventType != null
						? e.CustomEventType.DisplayName
						: e.InternalEventMessageName ?? string.Empty,
					Status = e.Status.ToString(),
					CreatedOn = e.CreatedOn,
					ProcessedDate = e.ProcessedDate,
					RelatedEntity = e.RelatedEntityType != null && e.RelatedEntityId.HasValue
						? $"{e.RelatedEntityType} ({e.RelatedEntityId})"
						: string.Empty,
					RelatedEntityType = e.RelatedEntityType ?? string.Empty,
					RelatedEntityId = e.RelatedEntityId,
					HasError = !string.IsNullOrEmpty(e.Error),
					ServiceField = string.Empty,
				})
				.ToListAsync(cancellationToken);

			return new ListItemsResult<EventLogListItem>(items, totalCount);
		});
	}

	/// <summary>
	/// Unknown names pass through unchanged, and relatedEntity sorts by type alone.
	/// </summary>
	private string MapSortingField(string field)
	{
		var mappings = new Dictionary<string, string>
		{
			{ "eventType", "CustomEventType.DisplayName" },
			{ "status", "Status" },
			{ "createdOn", "CreatedOn" },
			{ "processedDate", "ProcessedDate" },
			{ "relatedEntity", "RelatedEntityType" },
		};

		return mappings.TryGetValue(field, out var mappedField) ? mappedField : field;
	}
}
