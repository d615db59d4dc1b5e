/*
 * Reads, lists, cancels and clones data queue items through a database factory. Listing and
 * streaming share one query builder, which projects items to a flat model and then applies a text
 * filter, a typed filter and an ordering. Every clone path builds a new item and passes it to one
 * private routine, which sets the deadline, postpone time, SLA and creation time, checks the
 * reference against the queue, and inserts the item with the original's attachments in a
 * transaction. A feature flag sends model-based clones through the newer model, where a null field
 * means "keep the original". Cancellation writes in a transaction and publishes a change event
 * after commit; the Prepare methods run the same checks without writing anything.
 */
using System.Linq.Dynamic.Core;
using System.Text.Json;
using AutoMapper;
using Master.Common;
using Microsoft.EntityFrameworkCore;
using Microsoft.FeatureManagement;
using GalmeRo.BusinessLogic.Abstractions.Models.DataQueueItems;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Exceptions.DataQueueItems;
using GalmeRo.BusinessLogic.Specifications;
using GalmeRo.BusinessLogic.Specifications.Data;
using GalmeRo.Common.Constants;
using GalmeRo.Common.Filters;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.DraftQueueItemEditModels;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Services.Abstractions;
using GalmeRo.Common.ViewModels.Lists;

namespace GalmeRo.BusinessLogic.Services;

/// <summary>
/// Holds no mutable state of its own; every operation opens its own query or transaction through
/// the database factory.
/// </summary>
public sealed class DataQueueItemsService : IDataQueueItemsService
{
    private readonly IDateTimeProvider _dateTimeProvider;
    /// <summary>
    /// Used only to publish an update event after a cancel is committed.
    /// </summary>
    private readonly IDataEventHubService _dataEventHubService;
    private readonly IMasterDatabaseFactory _databaseFactory;
    /// <summary>
    /// Read only when a clone has no valid deadline and its queue has no maximum processing time.
    /// </summary>
    private readonly ISettingsService _settingsService;
    private readonly IDataQueuesService _queuesService;
    /// <summary>
    /// Chooses between the two handlers for model-based cloning.
    /// </summary>
    private readonly IFeatureManager _featureManager;
    private readonly IMapper _mapper;

    public DataQueueItemsService(IMasterDatabaseFactory databaseFactory,
                                 IDateTimeProvider dateTimeProvider,
                                 IDataEventHubService dataEventHubService,
                                 IUsersService usersService,
                                 ISettingsService settingsService,
                                 IDataQueuesService queuesService,
                                 IFeatureManager featureManager,
                                 IMapper mapper)
    {
        _databaseFactory = databaseFactory;
        _dateTimeProvider = dateTimeProvider;
        _dataEventHubService = dataEventHubService;
        _queuesService = queuesService;
        _settingsService = settingsService;
        _featureManager = featureManager;
        _mapper = mapper;
    }

    /// <summary>
    /// Returns one page plus the total count of all matching rows, so the total is counted before
    /// Skip and Take narrow the query. For example, skip 40 and take 20 over 55 matches give 15
    /// items and a total of 55.
    /// </summary>
    public async Task<ListItemsResult<DataQueueDetailsListItem>> ListAsync(DataQueueDetailsListFilter filter,
                                                                           ListSortingModel[]? sorters,
                                                                           int skip,
                                                                           int take)
    {
        return await _databaseFactory.QueryAsync<DataQueueItem, ListItemsResult<DataQueueDetailsListItem>>(async query =>
        {
            var queryDataQueueItemModel = BuildQuery(filter, sorters, query);

            var total = await queryDataQueueItemModel.CountAsync();

            var items = await queryDataQueueItemModel.Skip(skip).Take(take)
                .Select(x =>
                        new DataQueueDetailsListItem(x)).ToListAsync();

            return new ListItemsResult<DataQueueDetailsListItem>(items, total);
        });
    }

    /// <summary>
    /// Same filtering and ordering as ListAsync but without paging, yielding rows as the database
    /// produces them rather than buffering a list.
    /// </summary>
    public IAsyncEnumerable<DataQueueDetailsListItem> StreamAsync(DataQueueDetailsListFilter filter,
                                                                  ListSortingModel[]? sorters)
    {
        return _databaseFactory.StreamQueryAsync<DataQueueItem, DataQueueDetailsListItem>(query =>
        {
            var queryDataQueueItemModel = BuildQuery(filter, sorters, query);

            return queryDataQueueItemModel.Select(x =>
                                                      new DataQueueDetailsListItem(x))
                                          .AsAsyncEnumerable();
        });
    }

    /// <summary>
    /// Projects to DataQueueItemModel first, so the dynamic filter string and the sort field names
    /// refer to the model's properties and not to the entity.
    /// </summary>
    private IQueryable<DataQueueItemModel> BuildQuery(DataQueueDetailsListFilter filter,
                                                      ListSortingModel[]? sorters,
                                                      IQueryable<DataQueueItem> query)
    {
        // The filter is also turned into a text expression, using the current time and the
        // caller's time zone offset for date conditions; an empty result means no extra condition.
        var customFilter = ExpressionTextBuilder.GetCustomFilterString(filter, _dateTimeProvider, RuntimeContext.TimeZoneOffset);

        // UpdateTime is the last retry time only when the queue moves retried items to the end and
        // a retry has happened; otherwise it is the creation time.
        var queryDataQueueItemModel = query.Select(p => new DataQueueItemModel
        {
            Id = p.Id,
            Status = p.Status,
            Priority = p.Priority,
            CurrentRetryNumber = p.CurrentRetryNumber,
            DeadlineDate = p.DeadlineDate,
            PostponeDate = p.PostponeDate,
            CreationTime = p.CreationTime,
            UpdateTime = p.Queue.PutRetriedElementsAtTheEnd ? p.LastRetryTime ?? p.CreationTime : p.CreationTime,
            ProcessEndTime = p.ProcessEndTime,
            Comment = p.Comment,
            Reference = p.Reference,
            ErrorType = p.ErrorType,
            ErrorComment = p.ErrorComment,
            ErrorDetails = p.ErrorDetails,
            InputData = p.InputData,
            Data = p.Data,
            Table = p.Table,
            QueueId = p.Queue.Id,
            AccessGroupId = p.Queue.AccessGroupId
        }).AsQueryable();

        if (!string.IsNullOrEmpty(customFilter))
        {
            // Parsed and applied by System.Linq.Dynamic.Core, so the string must name model
            // properties.
            queryDataQueueItemModel = queryDataQueueItemModel.Where(customFilter);
        }

        queryDataQueueItemModel = queryDataQueueItemModel.Where(filter.ToExpression(_dateTimeProvider));

        // Without sorters, the newest items come first by descending Id; otherwise each sorter's
        // field goes through MapSortingField and the result is passed as a dynamic ordering
        // string.
        queryDataQueueItemModel = sorters == null || sorters.Length == 0
            ? queryDataQueueItemModel.OrderByDescending(x => x.Id)
            : queryDataQueueItemModel.OrderBy(sorters.ToOrdering(MapSortingField));
        return queryDataQueueItemModel;
    }

    /// <summary>
    /// Uses the plain lookup, not the OrThrow variant that the other reads here use.
    /// </summary>
    public async Task<DataQueueItem> GetQueueItemAsync(long id)
    {
        return await _databaseFactory.GetByIdAsync<DataQueueItem>(id);
    }

    /// <summary>
    /// Eagerly loads AttachmentFiles with the item, so callers can read the attachments after the
    /// query has finished.
    /// </summary>
    public async Task<DataQueueItem> GetItemWithAttachmentAsync(long id)
    {
        return await _databaseFactory.GetByIdAsync<DataQueueItem>(id,
                                                                  include: QueryInclude<DataQueueItem>
                                                                      .Define(p => p.Include(x => x.AttachmentFiles)));
    }

    /// <summary>
    /// Throws through GetByIdOrThrowAsync when no item has this id.
    /// </summary>
    public async Task<QueueItemStatus> GetQueueItemStatus(long id)
    {
        var queueItem = await _databaseFactory.GetByIdOrThrowAsync<DataQueueItem>(id);
        return queueItem.Status;
    }

    /// <summary>
    /// True when the queue holds at least one item still in status New.
    /// </summary>
    public async Task<bool> NewQueueItemExistsAsync(long dataQueueId)
        => await _databaseFactory.HasAnyAsync<DataQueueItem>(queueItem => queueItem.DataQueueId == dataQueueId &&
                                                                          queueItem.Status == QueueItemStatus.New);

    /// <summary>
    /// Load, status check, update and commit share one transaction. If the status check fails,
    /// nothing is written and no event is sent.
    /// </summary>
    public async Task CancelQueueItem(long id, string comment = "")
    {
        await _databaseFactory.RunInTransactionAsync(async db =>
                                                     {
                                                         var queueItem = await db.GetByIdOrThrowAsync<DataQueueItem>(id);

                                                         if (!QueueItemStatuses.AvailableForCancellation.Contains(queueItem.Status))
                                                         {
                                                             throw new QueueItemStatusException("Queue item is already finished");
                                                         }

                                                         queueItem.Status = QueueItemStatus.Canceled;
                                                         queueItem.ProcessEndTime = _dateTimeProvider.Now;
                                                         // Total duration is in seconds from creation until
                                                         // now; an item created 90 seconds ago gets 90.
                                                         queueItem.DurationTotal = (_dateTimeProvider.Now - queueItem.CreationTime).TotalSeconds;
                                                         db.Update(queueItem);
                                                         await db.CommitAsync();
                                                         // The event is sent only after the commit, so
                                                         // listeners that reread the item see the Canceled
                                                         // status.
                                                         await NotifyQueueItemChangedAsync(queueItem.Id).ConfigureAwait(false);
                                                     });
    }

    public async Task<List<DataQueueItem>> ListQueueItemsByQueueIdAsync(long queueId)
        => await _databaseFactory.QueryAsync<DataQueueItem, List<DataQueueItem>>(async qi => await qi.Where(p => p.Queue.Id == queueId).ToListAsync());

    /// <summary>
    /// Sends the item id, not the queue id, to the event hub.
    /// </summary>
    private async Task NotifyQueueItemChangedAsync(long queueItemId)
    {
        await _dataEventHubService.DataQueuesUpdateAsync(queueItemId);
    }

    /// <summary>
    /// Copies the original's fields but not its deadline, so the shared clone routine always
    /// computes a fresh deadline from the queue. The new item always starts in status New.
    /// </summary>
    public async Task CloneQueueItemAsync(long toCloneItemId)
    {
        var itemToClone = await GetQueueItemAsync(toCloneItemId);

        CheckStatusForOriginalDataQueueItemForClone(itemToClone.Status);

        // Reloads the queue through the queues service so its settings, such as the maximum
        // processing time, SLA and uniqueness rules, are taken from that service.
        var itemQueue = await _queuesService.GetQueueByIdAsync(itemToClone.Queue.Id);

        var clonedQueueItem = new DataQueueItem
        {
            Data = itemToClone.Data,
            InputData = itemToClone.InputData,
            Table = itemToClone.Table,
            Reference = itemToClone.Reference,
            Comment = itemToClone.Comment,
            Status = QueueItemStatus.New,
            Priority = itemToClone.Priority,
            DataQueueId = itemToClone.DataQueueId,
            SlaTotal = itemToClone.SlaTotal,
            PostponeDate = itemToClone.PostponeDate
        };

        await CloneQueueItemAsync(clonedQueueItem, itemQueue, toCloneItemId);
    }

    public async Task CloneQueueItemAsync(DataQueueItemModelClone cloneItemModel)
    {
        // With the flag on, the model is mapped to the V2 shape, so null fields fall back to the
        // original item's values. The Id returned by the V2 overload is discarded here.
        if (await _featureManager.IsEnabledAsync(nameof(FeatureFlags.UseNewMethodForCloningDataQueueItem)))
        {
            var cloneItemModelV2 = _mapper.Map<DataQueueItemModelCloneV2>(cloneItemModel);
            await CloneQueueItemAsync(cloneItemModelV2);
            return;
        }

        await CloneQueueItemInternalAsync(cloneItemModel);
    }

    /// <summary>
    /// Takes every field from the model as given, with no fallback to the original item; only the
    /// original's id is used, to copy attachments.
    /// </summary>
    private async Task CloneQueueItemInternalAsync(DataQueueItemModelClone cloneItemModel)
    {
        var clonedQueueItem = new DataQueueItem
        {
            Data = cloneItemModel.Data,
            InputData = cloneItemModel.InputData,
            Table = cloneItemModel.Table,
            Reference = cloneItemModel.Reference,
            Comment = cloneItemModel.Comment,
            Status = QueueItemStatus.New,
            Priority = cloneItemModel.Priority,
            DataQueueId = cloneItemModel.DataQueueId,
            SlaTotal = cloneItemModel.SlaTotal,
            PostponeDate = cloneItemModel.PostponeDate,
            DeadlineDate = cloneItemModel.DeadlineDate,
        };

        // The target queue comes from the model's DataQueueId, which may differ from the original
        // item's queue.
        var queue = await _queuesService.GetQueueByIdAsync(cloneItemModel.DataQueueId);

        await CloneQueueItemAsync(clonedQueueItem, queue, cloneItemModel.Id);
    }

    /// <summary>
    /// Nullable fields fall back to the original item, while explicit "clear" values wipe them. A
    /// default DateTime clears PostponeDate or DeadlineDate, and an empty string clears Reference
    /// or Comment. For example, Reference "" gives null, Reference null keeps the original's
    /// reference, and "R-2" replaces it. The queue is always the original item's queue, and Status
    /// comes from the model as is.
    /// </summary>
    public async Task<long> CloneQueueItemAsync(DataQueueItemModelCloneV2 cloneItemModel)
    {
        var originalDataQueueItem = await _databaseFactory.GetByIdOrThrowAsync<DataQueueItem>(cloneItemModel.OriginalDataQueueItemId);

        CheckStatusForOriginalDataQueueItemForClone(originalDataQueueItem.Status);

        var clonedQueueItem = new DataQueueItem
        {
            Data = cloneItemModel.Data ?? originalDataQueueItem.Data,
            InputData = cloneItemModel.InputData ?? originalDataQueueItem.InputData,
            Table = cloneItemModel.Table ?? originalDataQueueItem.Table,
            Status = cloneItemModel.Status,
            Priority = cloneItemModel.Priority ?? originalDataQueueItem.Priority,
            DataQueueId = originalDataQueueItem.DataQueueId,
            SlaTotal = cloneItemModel.SlaTotal ?? originalDataQueueItem.SlaTotal,
            PostponeDate = cloneItemModel.PostponeDate == default(DateTime) ? null : cloneItemModel.PostponeDate ?? originalDataQueueItem.PostponeDate,
            DeadlineDate = cloneItemModel.DeadlineDate == default(DateTime) ? null : cloneItemModel.DeadlineDate ?? originalDataQueueItem.DeadlineDate,
            Reference = cloneItemModel.Reference == string.Empty ? null : cloneItemModel.Reference ?? originalDataQueueItem.Reference,
            Comment = cloneItemModel.Comment == string.Empty ? null : cloneItemModel.Comment ?? originalDataQueueItem.Comment,
        };

        // Runs before the shared routine, so the reshaped Data and InputData are what get
        // inserted.
        UpdateInputDataForCloningItemInStatusDraft(clonedQueueItem);

        return await CloneQueueItemAsync(clonedQueueItem, originalDataQueueItem.Queue, cloneItemModel.OriginalDataQueueItemId);
    }

    /// <summary>
    /// Applies only to Draft clones whose Data does not already parse as a JSON list of
    /// DraftQueueItem. It turns the input data into an editable draft list.
    /// </summary>
    private void UpdateInputDataForCloningItemInStatusDraft(DataQueueItem clonedQueueItem)
    {
        if (clonedQueueItem.Status != QueueItemStatus.Draft)
        {
            return;
        }

        var isDataJsonDraftQueueItem = true;

        try
        {
            // Any exception, including a null Data or non-JSON text, marks the data as not a draft
            // list; a valid list such as "[]" leaves the item unchanged.
            JsonSerializer.Deserialize<List<DraftQueueItem>>(clonedQueueItem.Data!);
        }
        catch
        {
            isDataJsonDraftQueueItem = false;
        }

        if (isDataJsonDraftQueueItem)
        {
            return;
        }

        var additionalInputData = new Dictionary<string, object?>();

        // If InputData is not a JSON object, the exception is swallowed and the dictionary stays
        // empty. The JSON literal null also ends as an empty dictionary.
        try
        {
            if (!string.IsNullOrEmpty(clonedQueueItem.InputData))
            {
                additionalInputData = JsonSerializer.Deserialize<Dictionary<string, object?>>(clonedQueueItem.InputData!) ?? new Dictionary<string, object?>();
            }

            additionalInputData = additionalInputData ?? new Dictionary<string, object?>();
        }
        catch (Exception)
        {
        }

        const string originalDataKey = "OriginalValue";

        // Non-blank Data is kept under OriginalValue, overwriting any input key of that name.
        if (!string.IsNullOrWhiteSpace(clonedQueueItem.Data))
        {
            if (!additionalInputData.TryAdd(originalDataKey, clonedQueueItem.Data))
            {
                additionalInputData[originalDataKey] = clonedQueueItem.Data;
            }
        }

        // Ensures the draft list has at least one entry, so the result is never an empty list.
        if (!additionalInputData.Any())
        {
            additionalInputData!.Add(originalDataKey, string.Empty);
        }

        // For example, InputData {"a":1} with Data "xyz" becomes {"a":1,"OriginalValue":"xyz"},
        // and Data becomes two editable entries with ids "a" and "OriginalValue".
        clonedQueueItem.InputData = JsonSerializer.Serialize(additionalInputData);

        // Every entry is marked as a string and editable, whatever the type of its value, with the
        // key used as both id and display name.
        var refillData = additionalInputData.Select(kv => new DraftQueueItem
        {
            Id = kv.Key,
            Value = kv.Value,
            DisplayName = kv.Key,
            ValueType = "System.String",
            Editable = true
        }).ToList();

        clonedQueueItem.Data = JsonSerializer.Serialize(refillData);
    }

    /// <summary>
    /// Shared end of every clone. It corrects the deadline first, then converts the postpone date
    /// to UTC, checks reference uniqueness, fills the SLA, stamps the creation time and inserts. A
    /// failed check throws before anything is written.
    /// </summary>
    private async Task<long> CloneQueueItemAsync(DataQueueItem clonedQueueItem, DataQueue queue, long originalDataQueueItemId)
    {
        await CloneElementWithCorrectDeadlineAsync(clonedQueueItem, queue.MaxProcessingTime);

        if (clonedQueueItem.PostponeDate.HasValue)
        {
            var postponeDate = clonedQueueItem.PostponeDate.Value;
            // ToUniversalTime assumes a DateTime whose Kind is Unspecified is local time.
            clonedQueueItem.PostponeDate = postponeDate.ToUniversalTime();
        }

        // Uniqueness is enforced only when the queue enables it and the clone has a reference.
        if ((clonedQueueItem.Reference is not null) &&
            queue.UseUniqueStrategy &&
            (!await IsReferenceUniqueAsync(clonedQueueItem.Reference, queue)))
        {
            throw new DataQueueItemReferenceIsNotUniqueException("Clone failed: item reference is not unique.");
        }

        // A missing or non-positive SLA is replaced by the queue's SLA when that is positive, and
        // otherwise left null. For example, item SLA 0 with queue SLA 120 gives 120, and with
        // queue SLA 0 gives null.
        if (!clonedQueueItem.SlaTotal.HasValue || clonedQueueItem.SlaTotal.GetValueOrDefault() <= 0)
        {
            clonedQueueItem.SlaTotal = queue.SlaTotal.HasValue && queue.SlaTotal.GetValueOrDefault() > 0 ? queue.SlaTotal : null;
        }

        // for clone, we only use the current time as the creation time
        clonedQueueItem.CreationTime = _dateTimeProvider.Now;
        // we need to use insert, rather than the default save with original id to clone attachments as well
        await _databaseFactory.RunInTransactionAsync(async db =>
                                                     {
                                                         // Reloads the original inside the transaction and
                                                         // hands its AttachmentFiles collection, as loaded,
                                                         // to the new item before the insert.
                                                         var originalItem = await db.GetByIdAsync<DataQueueItem>(originalDataQueueItemId);
                                                         clonedQueueItem.AttachmentFiles = originalItem.AttachmentFiles;

                                                         db.Insert(clonedQueueItem);
                                                         await db.CommitAsync();
                                                     });

        // The Id is read from the inserted entity after the commit.
        return clonedQueueItem.Id;
    }

    /// <summary>
    /// Unlike IsReferenceUniqueAsync, the caller supplies the statuses to match; an empty list
    /// always yields false.
    /// </summary>
    public Task<bool> IsReferenceAlreadyPresentAsync(long queueId, string reference, List<QueueItemStatus> statuses)
        => _databaseFactory.HasAnyAsync<DataQueueItem>(ele => ele.DataQueueId == queueId && statuses.Contains(ele.Status) && ele.Reference == reference);

    /// <summary>
    /// A reference counts as taken when another item in the same queue has it and has one of the
    /// checked statuses. The statuses default to New and Processing.
    /// </summary>
    private async Task<bool> IsReferenceUniqueAsync(string reference, DataQueue queue)
    {
        var statusesToCheckRefUniqueness = new List<QueueItemStatus>
        {
            QueueItemStatus.New,
            QueueItemStatus.Processing
        };

        if (!string.IsNullOrEmpty(queue.UniqueStatuses))
        {
            // UniqueStatuses is a comma-separated list of enum names such as "New,Failed".
            // Enum.Parse throws on a name that is not a QueueItemStatus, which fails the whole
            // clone.
            statusesToCheckRefUniqueness = queue.UniqueStatuses.Split(",").Select(Enum.Parse<QueueItemStatus>).ToList();
        }

        return !await _databaseFactory.HasAnyAsync<DataQueueItem>(i => i.DataQueueId == queue.Id
                                                                       && statusesToCheckRefUniqueness.Contains(i.Status)
                                                                       && i.Reference == reference);
    }

    /// <summary>
    /// Keeps a deadline that is still in the future. A missing or past deadline becomes now plus
    /// the queue's maximum processing time in minutes. If that time is zero or less, the deadline
    /// comes from the default-awaiting-time setting, whose whole number is added as hours; a
    /// missing, non-numeric or non-positive setting leaves no deadline. For example, a limit of 30
    /// gives now plus 30 minutes, and a limit of 0 with setting "5" gives now plus 5 hours.
    /// </summary>
    private async Task CloneElementWithCorrectDeadlineAsync(DataQueueItem targetItem, int maxProcessingTime)
    {
        if (targetItem.DeadlineDate is null || targetItem.DeadlineDate <= _dateTimeProvider.Now)
        {
            if (maxProcessingTime > 0)
            {
                targetItem.DeadlineDate = _dateTimeProvider.Now.AddMinutes(maxProcessingTime);
            }
            else
            {
                var defaultSlaIndays = await _settingsService.GetSettingsRecordAsync(SettingType.DefaultDataQueueItemAwaitingTime);

                if (defaultSlaIndays is not null && int.TryParse(defaultSlaIndays, out var defaultSlaInDaysIntegerValue) &&
                    defaultSlaInDaysIntegerValue > 0)
                {
                    targetItem.DeadlineDate = _dateTimeProvider.Now.AddHours(defaultSlaInDaysIntegerValue);
                }
                else
                {
                    targetItem.DeadlineDate = null;
                }
            }
        }
    }

    /// <summary>
    /// Returns null when no item has this id; otherwise returns the item's queue's access group id.
    /// </summary>
    public async Task<long?> GetGroupIdByQueueItemIdAsync(long id)
    {
        return await _databaseFactory.QuerySingleAsync<DataQueueItem, long?>(async query
                     => (await query.FirstOrDefaultAsync(f => f.Id == id))?.Queue.AccessGroupId);
    }

    /// <summary>
    /// Maps the sort names callers send to model property names; any other name is passed through
    /// unchanged to the dynamic ordering.
    /// </summary>
    private string MapSortingField(string field) =>
        field switch
        {
            "currentRetryAmount" => nameof(DataQueueItem.CurrentRetryNumber),
            "deadlineTime" => nameof(DataQueueItem.DeadlineDate),
            "postponeTime" => nameof(DataQueueItem.PostponeDate),
            "errorMessage" => nameof(DataQueueItem.ErrorComment),
            _ => field
        };

    /// <summary>
    /// Only finished items can be cloned: Processed, Failed, Canceled or TimedOut. Any other status
    /// throws.
    /// </summary>
    private void CheckStatusForOriginalDataQueueItemForClone(QueueItemStatus originalDataQueueItemStatus)
    {
        if (originalDataQueueItemStatus != QueueItemStatus.Processed &&
            originalDataQueueItemStatus != QueueItemStatus.Failed &&
            originalDataQueueItemStatus != QueueItemStatus.Canceled &&
            originalDataQueueItemStatus != QueueItemStatus.TimedOut)
        {
            throw new DataQueueItemStatusIsNotCloneableException(
                $"The original queue item must have a status of 'Processed', 'Failed', 'Canceled' or 'TimedOut'. Current status: '{originalDataQueueItemStatus}'");
        }
    }

    /// <summary>
    /// Runs the same status and reference checks as the id-based clone, but builds the copy only to
    /// test its reference and never saves it.
    /// </summary>
    public async Task PrepareCloneQueueItemAsync(long toCloneItemId)
    {
        var itemToClone = await GetQueueItemAsync(toCloneItemId);

        CheckStatusForOriginalDataQueueItemForClone(itemToClone.Status);

        var itemQueue = await _queuesService.GetQueueByIdAsync(itemToClone.Queue.Id);

        var clonedQueueItem = new DataQueueItem
        {
            Data = itemToClone.Data,
            InputData = itemToClone.InputData,
            Table = itemToClone.Table,
            Reference = itemToClone.Reference,
            Comment = itemToClone.Comment,
            Status = QueueItemStatus.New,
            Priority = itemToClone.Priority,
            DataQueueId = itemToClone.DataQueueId,
            SlaTotal = itemToClone.SlaTotal,
            PostponeDate = itemToClone.PostponeDate
        };

        if ((clonedQueueItem.Reference is not null) &&
            itemQueue.UseUniqueStrategy &&
            (!await IsReferenceUniqueAsync(clonedQueueItem.Reference, itemQueue)))
        {
            throw new DataQueueItemReferenceIsNotUniqueException("Clone failed: item reference is not unique.");
        }
    }

    /// <summary>
    /// Opens a transaction only to load the item and check that it can be cancelled. It changes
    /// nothing and commits nothing, so it only throws or returns.
    /// </summary>
    public async Task PrepareCancelQueueItemAsync(int id)
    {
        await _databaseFactory.RunInTransactionAsync(async db =>
                                                                {
                                                                    var queueItem = await db.GetByIdOrThrowAsync<DataQueueItem>(id);

                                                                    if (!QueueItemStatuses.AvailableForCancellation.Contains(queueItem.Status))
                                                                    {
                                                                        throw new QueueItemStatusException("Queue item is already finished");
                                                                    }
                                                                });
    }
}
