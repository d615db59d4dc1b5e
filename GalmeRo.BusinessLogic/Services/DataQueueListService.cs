/*
 * Lists, streams, creates, edits and deletes data queues in the master database, and attaches to
 * each list row its counts of New and Processing items. ListAsync and StreamAsync both shape the
 * query through BuildQuery, which applies the text condition, an optional access-group filter, the
 * filter's own expression and an ordering. Both then call FillCountsAsync, which runs one grouped
 * count query for a batch of queues. DeleteAsync removes the queue, its items and the attachments
 * used only by that queue in one transaction, then writes audit records, logs, and tries to delete
 * the stored files.
 */
using System.Linq.Dynamic.Core;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using GalmeRo.BusinessLogic.Abstractions.Models.DataQueues;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Specifications;
using GalmeRo.BusinessLogic.Specifications.Data;
using GalmeRo.Common.Filters;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.ViewModels.Lists;
using Microsoft.Extensions.Logging;

namespace GalmeRo.BusinessLogic.Services;

public class DataQueueListService(
	IMasterDatabaseFactory db,
	IMapper mapper,
	IStoredEntityService storedEntityService,
	IAuditHelperService auditHelperService,
	ILogger<IDataQueueListService> logger) : IDataQueueListService
{
	/// <summary>
	/// Number of rows StreamAsync buffers before it runs one count query for them; for example,
	/// 1,200 queues lead to three count queries, for 500, 500 and 200 rows.
	/// </summary>
	private const int StreamChunkSize = 500;

	private readonly IMasterDatabaseFactory _db = db;
	private readonly IMapper _mapper = mapper;
	private readonly IStoredEntityService _storedEntityService = storedEntityService;
	private readonly IAuditHelperService _auditHelperService = auditHelperService;
	private readonly ILogger<IDataQueueListService> _logger = logger;

	public Task<ListItemsResult<DataQueueListItem>> ListAsync(DataQueueListFilter filter, ListSortingModel[] sorters,
		int skip, int take)
	{
		return _db.QueryAsync<DataQueue, ListItemsResult<DataQueueListItem>>(async query =>
		{
			query = BuildQuery(query, filter, sorters);
			// The count is taken before Skip/Take, so it reflects every matching queue and not
			// only the current page.
			var totalCount = await query.CountAsync();

			var result = await query.Skip(skip).Take(take).ToListAsync();
			var items = result.Select(q => new DataQueueListItem(q)).ToList();

			// Counts for the whole page come from one extra query on the page's ids, not one query
			// per row.
			await FillCountsAsync(items);

			return new ListItemsResult<DataQueueListItem>(items, totalCount);
		}, _include);
	}

	/// <summary>
	/// Items are yielded chunk by chunk, so the caller receives nothing until 500 rows have been
	/// read or the stream ends.
	/// </summary>
	public async IAsyncEnumerable<DataQueueListItem> StreamAsync(DataQueueListFilter filter,
		ListSortingModel[] sorters)
	{
		var buffer = new List<DataQueueListItem>(StreamChunkSize);
		await foreach (var q in _db.StreamQueryAsync<DataQueue, DataQueue>(query => BuildQuery(query, filter, sorters).AsAsyncEnumerable(),
			               _include))
		{
			buffer.Add(new DataQueueListItem(q));

			if (buffer.Count >= StreamChunkSize)
			{
				await FillCountsAsync(buffer);
				foreach (var it in buffer)
				{
					yield return it;
				}
				// The buffer is reused for the next chunk; items already yielded keep their own
				// references.
				buffer.Clear();
			}
		}

		// The final partial chunk gets its counts here; an empty result skips the count query
		// entirely.
		if (buffer.Count > 0)
		{
			await FillCountsAsync(buffer);
			foreach (var it in buffer)
			{
				yield return it;
			}
		}
	}

	private IQueryable<DataQueue> BuildQuery(IQueryable<DataQueue> query, DataQueueListFilter filter,
		ListSortingModel[] sorters)
	{
		var condition = DataQueueExpressionTextBuilder.GetCustomFilterString(filter);
		if (!string.IsNullOrEmpty(condition))
		{
			query = query.Where(condition);
		}

		// Only the first AccessGroup custom filter is used, and a value that does not parse as an
		// int adds no condition.
		var groupFilter = filter.CustomFilters.Find(x =>
			x.FilterElement.GetValueOrDefault() == FilterElements.AccessGroup);
		if (groupFilter is not null &&
		    int.TryParse(groupFilter.Value, out var groupId))
		{
			query = query.Where(x => x.AccessGroupId == groupId);
		}

		// This call mutates the caller's filter object, and it must run before ToExpression so the
		// expression sees the updated fast filter.
		filter.UpdateAccessGroupFastFilterFromGlobalFilter();
		query = query
			.Where(filter.ToExpression());

		// Without sorters the query is ordered by Id, which gives Skip/Take paging a stable order;
		// sorter field names pass through MapSortingField.
		query = sorters is null || sorters.Length == 0
			? query.OrderBy(p => p.Id)
			: query.OrderBy(sorters.ToOrdering(MapSortingField));
		
		return query;
	}

	private async Task FillCountsAsync(List<DataQueueListItem> queues)
	{
		var lookup = await LoadItemCountsAsync(queues.Select(x => x.Id));

		foreach (var queue in queues)
		{
			// A queue with no items at all has no entry in the lookup, so both of its counts stay
			// 0.
			var newCount = 0;
			var processingCount = 0;
			if (lookup.TryGetValue(queue.Id, out var counts))
			{
				(newCount, processingCount) = counts;
			}
			queue.State = new DataQueueListStateItem
			{
				NewElementsCount = newCount,
				ProcessingElementsCount = processingCount,
			};
		}
	}

	private async Task<Dictionary<long, (int NewElementsCount, int ProcessingElementsCount)>> LoadItemCountsAsync(
		IEnumerable<long> queueIds)
	{
		var ids = queueIds.ToArray();
		return await _db.QueryAsync<DataQueueItem, Dictionary<long, (int NewElementsCount, int ProcessingElementsCount)>>(async items =>
		{
			// Only queues with at least one item form a group; items whose status is neither New
			// nor Processing count toward neither number.
			var result = await items
				.Where(i => ids.Contains(i.DataQueueId))
				.GroupBy(i => i.DataQueueId)
				.Select(g => new
				{
					QueueId = g.Key,
					NewElementsCount = g.Count(i => i.Status == QueueItemStatus.New),
					ProcessingElementsCount = g.Count(i => i.Status == QueueItemStatus.Processing),
				})
				.ToListAsync();

			return result.ToDictionary(x => x.QueueId, x => (x.NewElementsCount, x.ProcessingElementsCount));
		});
	}

	public async Task<List<IdTitlePair>> ListAllDataQueuesAsync(long? accessGroupId = null,
		CancellationToken cancellationToken = default)
	{
		// A null accessGroupId makes the condition true for every row, so all queues are returned.
		var dataQueues = await _db.QueryAsync<DataQueue, IdTitlePair>(
			async query => await query
				.Where(x => accessGroupId == null || x.AccessGroupId == accessGroupId)
				.Select(x => new IdTitlePair(x.Id, x.Name))
				.ToListAsync(),
			QueryInclude<DataQueue>.Empty());

		return dataQueues.ToList();
	}

	public async Task<DataQueue> GetByIdAsync(long id)
	{
		return await _db.GetByIdAsync<DataQueue>(id, QueryInclude<DataQueue>.Empty());
	}

	public async Task<long> AddAsync(DataQueueModelCreate model)
	{
		return await _db.RunInTransactionAsync(async (db) =>
		{
			var queue = _mapper.Map<DataQueue>(model);
			db.Insert(queue);

			await db.CommitAsync();
			return queue.Id;
		});
	}

	public async Task UpdateAsync(DataQueueModelEdit model)
	{
		await _db.RunInTransactionAsync(async db =>
		{
			var entity = await db.GetByIdAsync<DataQueue>(model.Id);

			// Every editable field is overwritten from the model, including AccessGroupId, so a
			// caller must send complete values.
			entity.Name = model.Name;
			entity.Description = model.Description;
			entity.MaxProcessingTime = model.MaxProcessingTime;
			entity.MaxExecutionTime = model.MaxExecutionTime;
			entity.UseRetries = model.UseRetries;
			entity.MaxRetries = model.MaxRetries;
			entity.RetryDelay = model.RetryDelay;
			entity.PutRetriedElementsAtTheEnd = model.PutRetriedElementsAtTheEnd;
			entity.UseUniqueStrategy = model.UseUniqueStrategy;
			entity.UniqueStatuses = model.UniqueStatuses;
			entity.FailedQueueItemErrorType = model.FailedQueueItemErrorType;
			entity.SlaTotal = model.SlaTotal;
			entity.AccessGroupId = model.AccessGroupId;

			db.Update(entity);

			await db.CommitAsync();
		});
	}

	public async Task DeleteAsync(long id)
	{
		// These lists are declared outside the transaction lambda so the audit, logging and
		// file-removal steps can use them afterwards.
		var filesToDeleteFromStorage = new List<DataQueueItemAttachmentFile>();
		var deletedItemIds = new List<long>();

		await _db.RunInTransactionAsync(async db =>
		{
			var dq = await db.GetByIdOrThrowAsync<DataQueue>(id);

			// Any plus All selects the files linked to at least one item of this queue and to no
			// item of any other queue; files shared with other queues are kept.
			filesToDeleteFromStorage = await db
				.FindAll<DataQueueItemAttachmentFile>(f =>
					f.DataQueueItems.Any(qi => qi.DataQueueId == id) &&
					f.DataQueueItems.All(qi => qi.DataQueueId == id))
				.ToListAsync();

			// Item ids are captured before the bulk delete, because afterwards they can no longer
			// be read for the audit records.
			deletedItemIds = await db
				.FindAll<DataQueueItem>(i => i.DataQueueId == id)
				.Select(i => i.Id)
				.ToListAsync();

			await db.ExecuteDeleteAsync<DataQueueItem>(items => items.Where(i => i.DataQueueId == id));

			// The ids are materialised so that Contains can be translated into the delete query.
			var fileIdsToDelete = filesToDeleteFromStorage.Select(f => f.Id).ToList();
			await db.ExecuteDeleteAsync<DataQueueItemAttachmentFile>(files => files.Where(f => fileIdsToDelete.Contains(f.Id)));

			db.Remove(dq);

			await db.CommitAsync();
		});

		foreach (var itemId in deletedItemIds)
		{
			await _auditHelperService.AddAuditRecord(LoggableAction.Delete, "DataQueueItems", itemId, "DataQueueItem was deleted");
			_logger.LogInformation("DataQueueItem was deleted. ID: {DataQueueItemId}", itemId);
		}

		await _auditHelperService.AddAuditRecord(LoggableAction.Delete, "DataQueues", id, "DataQueue was deleted successfully");
		_logger.LogInformation("DataQueue was deleted successfully. ID: {DataQueueId}", id);

		// A failed storage delete is logged and skipped; the database deletion stands, and the
		// remaining files are still attempted.
		foreach (var file in filesToDeleteFromStorage)
		{
			try
			{
				await _storedEntityService.DeleteFileAsync(file);
			}
			catch (Exception ex)
			{
				_logger.LogWarning(ex, "Failed to delete physical file from storage for attachment {AttachmentId}", file.Id);
			}
		}
	}

	/// <summary>
	/// Maps the client's "accessGroup" sort key to the navigation path AccessGroup.Name;
	/// MapSortingField returns any other key unchanged.
	/// </summary>
	private readonly Dictionary<string, string> sortingFieldMapping = new()
	{
		["accessGroup"] = $"{nameof(DataQueue.AccessGroup)}.{nameof(AccessGroup.Name)}",
	};

	private string MapSortingField(string field)
	{
		return sortingFieldMapping.GetValueOrDefault(field, field);
	}

	/// <summary>
	/// Loads AccessGroup together with each queue for listing and streaming, and makes the
	/// access-group name available for sorting.
	/// </summary>
	private static readonly QueryInclude<DataQueue> _include =
		QueryInclude<DataQueue>.Define(x => x.Include(i => i.AccessGroup));
}
