/*
 * Manages data-queue items through their lifecycle: adding new or draft items, handing the next
 * eligible item to a worker, recording success or failure with retries, postponing, cancelling,
 * updating and querying. The enqueue paths check reference uniqueness, resolve SLA and deadline
 * from the item, the queue or a global setting, insert inside a transaction and then call
 * NotifyQueueItemChangedAsync. DequeueAsync holds a per-queue named lock while PeekAsync picks the
 * best eligible New item and a second transaction moves it to Processing.
 * ConfirmProcessFinishAsync, Cancel, SetComment, Update and Postpone change an entity they are
 * given and never commit, so persisting the change is left to the caller.
 */
using Master.Common;
using Microsoft.EntityFrameworkCore;
using GalmeRo.BusinessLogic.Abstractions.Models;
using GalmeRo.BusinessLogic.Abstractions.Models.DataQueueItems;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Constants;
using GalmeRo.Common.Exceptions;
using GalmeRo.Common.Exceptions.QueueExceptions;
using GalmeRo.Common.Extensions;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Models.QueueServiceModels;
using GalmeRo.Common.SerializationTypes;
using GalmeRo.Common.Services.Abstractions;
using GalmeRo.EventHandling.Abstractions.Models.Messages;
using GalmeRo.EventHandling.Abstractions.Services.Internal;
using GalmeRo.Infrastructure.MasterLockLib.Interfaces;
using System.Linq.Expressions;

namespace GalmeRo.BusinessLogic.Services;

public class DataQueueBaseService : IDataQueueBaseService
{
    /// <summary>
    /// Read only by the two deadline fallbacks, for the default awaiting time in hours.
    /// </summary>
    private readonly ISettingsService _settingsService;
    private readonly IDataEventHubService _dataEventHubService;
    private readonly IDateTimeProvider _dateTimeProvider;
    /// <summary>
    /// Opens the transactions and queries behind every read and write here that is not done on a
    /// caller's database.
    /// </summary>
    private readonly IMasterDatabaseFactory _databaseFactory;
    /// <summary>
    /// Used only by DequeueAsync, to serialize dequeues of one queue.
    /// </summary>
    private readonly IMasterLockProvider _masterLockProvider;
    /// <summary>
    /// Receives a DataQueueStateChangedMessage for each change reported through
    /// NotifyQueueItemChangedAsync.
    /// </summary>
    private readonly InternalEventObservable<DataQueueStateChangedMessage> _queueStateEventObservable;

    public DataQueueBaseService(
        ISettingsService settingsService,
        IDataEventHubService dataEventHubService,
        IDateTimeProvider dateTimeProvider,
        IMasterDatabaseFactory databaseFactory,
        IMasterLockProvider masterLockProvider,
        InternalEventObservable<DataQueueStateChangedMessage> queueStateEventObservable)
    {
        _settingsService = settingsService;
        _dataEventHubService = dataEventHubService;
        _dateTimeProvider = dateTimeProvider;
        _databaseFactory = databaseFactory;
        _masterLockProvider = masterLockProvider;
        _queueStateEventObservable = queueStateEventObservable;
    }

    /// <summary>
    /// Returns the stored id and data of a new item in status New; the deadline falls back from the
    /// item's own value to the queue's MaxProcessingTime and then to the global awaiting-time
    /// setting.
    /// </summary>
    public async Task<KeyValuePair<long, string>> EnqueueAsync(DataQueue dataQueue, DataQueueItemModelNew dataQueueItem)
    {
        dataQueueItem.Validate();

        // A null IsReferenceUnique counts as false, so only the queue strategy or an explicit true
        // turns the check on.
        var isReferenceUnique = dataQueue.UseUniqueStrategy || (dataQueueItem.IsReferenceUnique ?? false);

        // A null or empty reference skips the check, so any number of items without a reference
        // can coexist.
        if (!string.IsNullOrEmpty(dataQueueItem.Reference) && isReferenceUnique
            && !await IsReferenceUniqueAsync(dataQueue, dataQueueItem.Reference))
        {
            throw new QueueItemCreationException("Reference is already present");
        }

        // Item SLA wins only when positive; e.g. item 0 and queue 30 gives 30, and null or
        // non-positive on both gives null.
        var itemSlaTotal = default(int?);
        if (dataQueueItem.SlaTotal is { } itemSla && itemSla > 0)
        {
            itemSlaTotal = dataQueueItem.SlaTotal;
        }
        else if (dataQueue.SlaTotal is { } queueSla && queueSla > 0)
        {
            itemSlaTotal = dataQueue.SlaTotal;
        }

        var deadlineDate = dataQueueItem.DeadlineDate;
        if (deadlineDate.HasValue)
        {
            // ToUniversalTime treats an Unspecified kind as local time, so callers should send a
            // kind-marked value.
            deadlineDate = deadlineDate.Value.ToUniversalTime();
        }
        else
        {
            // MaxProcessingTime is in minutes; e.g. 90 gives a deadline of now plus 1.5 hours.
            if (dataQueue.MaxProcessingTime > 0)
            {
                deadlineDate = _dateTimeProvider.Now.AddMinutes(dataQueue.MaxProcessingTime);
            }
            else
            {
                // A positive setting is hours from now; zero leaves the deadline null, so
                // PeekAsync never drops the item as expired; a negative value falls back to 24
                // hours.
                var setting = (await _settingsService.GetSettingAsync(SettingType.DefaultDataQueueItemAwaitingTime)).ToInt();
                if (setting >= 0)
                {
                    if (setting > 0)
                    {
                        deadlineDate = _dateTimeProvider.Now.AddHours(setting);
                    }
                }
                else
                {
                    deadlineDate = _dateTimeProvider.Now.AddHours(24);
                }
            }
        }

        DataQueueItem queueItem;
        try
        {
            queueItem = await CreateQueueItemAsync(
                dataQueue.Id, dataQueueItem.Data, itemSlaTotal: itemSlaTotal, priority: dataQueueItem.Priority,
                postponeDate: dataQueueItem.PostponeDate, deadlineDate: deadlineDate, comment: dataQueueItem.Comment,
                reference: dataQueueItem.Reference, inputData: dataQueueItem.InputData, table: dataQueueItem.Table);
        }
        catch (NotAuthorizedException)
        {
            throw new UnauthorizedAccessException("Access to the queue is not authorized");
        }

        // Runs only after the insert has committed, so the published id is the stored one.
        await NotifyQueueItemChangedAsync(queueItem.Id, queueItem.Status, dataQueue.Id);

        return new KeyValuePair<long, string>(queueItem.Id, queueItem.Data);
    }

    /// <summary>
    /// Same uniqueness check as EnqueueAsync, but the item is stored as Draft, and PeekAsync only
    /// picks New items, so a draft is never dequeued while it stays in that status.
    /// </summary>
    public async Task<KeyValuePair<long, string>> EnqueueDraftAsync(DataQueue dataQueue, PushDraftQueueItemModel dataQueueItem)
    {
        dataQueueItem.Validate();

        var isReferenceUnique = dataQueue.UseUniqueStrategy || dataQueueItem.IsReferenceUnique;
        if (!string.IsNullOrEmpty(dataQueueItem.Reference) && isReferenceUnique)
        {
            if (!await IsReferenceUniqueAsync(dataQueue, dataQueueItem.Reference))
            {
                throw new QueueItemCreationException("Reference is already present");
            }
        }

        // Rewrites SLA, postpone and deadline on the incoming model in place; the insert below
        // copies those values from it.
        await UpdateQueueItemByQueueSettings(dataQueue, dataQueueItem);

        var queueItem = await _databaseFactory.RunInTransactionAsync<DataQueueItem>(async db =>
        {
            var item = new DataQueueItem
            {
                CreationTime = _dateTimeProvider.Now,
                DataQueueId = dataQueue.Id,
                Status = QueueItemStatus.Draft,
                Data = dataQueueItem.Data,
                InputData = dataQueueItem.InputData,
                Priority = dataQueueItem.Priority,
                PostponeDate = dataQueueItem.PostponeDate,
                DeadlineDate = dataQueueItem.DeadlineDate,
                Comment = dataQueueItem.Comment,
                Reference = dataQueueItem.Reference,
                SlaTotal = dataQueueItem.SlaTotal,
                Table = dataQueueItem.Table
            };
            db.Insert(item);

            await db.CommitAsync();
            return item;
        });

        await NotifyQueueItemChangedAsync(queueItem.Id, queueItem.Status, dataQueue.Id);

        // The model's Data is returned, which is the same string just stored on the item.
        return new KeyValuePair<long, string>(queueItem.Id, dataQueueItem.Data);
    }

    /// <summary>
    /// Returns null when nothing is eligible; otherwise the chosen item is stored as Processing
    /// with its start time and reported before its id and data are returned.
    /// </summary>
    public async Task<KeyValuePair<long, string>?> DequeueAsync(DataQueue dataQueue, DataQueueItemParameters parameters, CancellationToken cancellationToken = default)
    {
        DataQueueItem queueItem;

        // One lock name per queue, e.g. queue 7 locks "DataQueue7", so dequeues from different
        // queues do not wait on each other.
        var locker = _masterLockProvider.CreateLock($"DataQueue{dataQueue.Id}");

        using (locker.Lock())
        {
            // Peek and status change both run while the lock is held, so two callers sharing the
            // lock cannot take the same New item.
            queueItem = PeekAsync(dataQueue, parameters, cancellationToken).GetAwaiter().GetResult();

            if (queueItem == null)
            {
                return default;
            }

            _databaseFactory.RunInTransactionAsync(async db =>
            {
                // The item is read again in this new transaction and that copy is updated.
                var queueItemToUpdate = db.GetByIdAsync<DataQueueItem>(queueItem.Id).GetAwaiter().GetResult();

                queueItemToUpdate.Status = QueueItemStatus.Processing;
                queueItemToUpdate.ProcessStartTime = _dateTimeProvider.Now;

                db.Update(queueItemToUpdate);
                await db.CommitAsync();
            }).GetAwaiter().GetResult();

            // Sent before the using block ends, so the lock is still held during the notification.
            await NotifyQueueItemChangedAsync(queueItem.Id, QueueItemStatus.Processing, dataQueue.Id);

            return new KeyValuePair<long, string>(queueItem.Id, queueItem.Data);
        }
    }

    /// <summary>
    /// Finds the next eligible item without changing its status; cancellation is checked only on
    /// entry and yields null instead of an exception.
    /// </summary>
    public async Task<DataQueueItem?> PeekAsync(DataQueue queue, DataQueueItemParameters parameters, CancellationToken cancellationToken = default)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return null;
        }

        return await _databaseFactory.RunInTransactionAsync(async db =>
        {
            // Eligible means New, postpone time already passed or unset, and deadline still ahead
            // or unset, all compared with the current UTC clock.
            var query = db.FindAll<DataQueueItem>(w => w.DataQueueId == queue.Id
                && w.Status == QueueItemStatus.New
                && (w.PostponeDate == null || w.PostponeDate < DateTime.UtcNow)
                && (w.DeadlineDate == null || w.DeadlineDate > DateTime.UtcNow));

            if (!string.IsNullOrEmpty(parameters.Reference))
            {
                // StartsWith gives prefix matching, e.g. reference "ORD-" matches "ORD-1" and
                // "ORD-22"; otherwise the match must be exact.
                query = parameters.UseReferenceStartsWith
                    ? query.Where(w => w.Reference.StartsWith(parameters.Reference))
                    : query.Where(w => w.Reference == parameters.Reference);
            }

            if (parameters.Priority.HasValue)
            {
                query = query.Where(w => w.Priority == parameters.Priority.Value);
            }

            if (!string.IsNullOrEmpty(parameters.Comment))
            {
                query = query.Where(w => w.Comment == parameters.Comment);
            }

            // Highest priority first, then oldest; e.g. priority 2 beats priority 1, and between
            // two priority-1 items created at 10:00 and 10:05 the 10:00 one wins. With
            // PutRetriedElementsAtTheEnd the last retry time, when set, replaces creation time as
            // the tiebreak.
            DataQueueItem? item = await query
                .OrderByDescending(o => o.Priority)
                .ThenBy(t => queue.PutRetriedElementsAtTheEnd ? t.LastRetryTime ?? t.CreationTime : t.CreationTime)
                .FirstOrDefaultAsync();

            if (item is not null)
            {
                // Stamped on every peek that finds an item, so once committed and with
                // PutRetriedElementsAtTheEnd set, a peeked item moves behind others of equal
                // priority.
                item.LastRetryTime = DateTime.UtcNow;
                await db.CommitAsync(cancellationToken);
                return item;
            }

            return null;
        });
    }

    /// <summary>
    /// Requires status Processing, a loaded Queue navigation and a set ProcessStartTime; records
    /// the outcome, retry state, processing time and output data on the entity only.
    /// </summary>
    public async Task ConfirmProcessFinishAsync(IMasterDataBase db, DataQueueItem dataQueueItem, DataQueueItemConfirmModel model)
    {
        if (dataQueueItem.Status != QueueItemStatus.Processing)
        {
            throw new Exception("Queue item is not in the processing status");
        }

        if (!model.IsSuccess)
        {
            dataQueueItem.ErrorComment = model.ErrorComment;
            dataQueueItem.ErrorType = model.ErrorType;
            dataQueueItem.ErrorDetails = model.ErrorDetails;

            // Retries need both UseRetries and a positive MaxRetries; otherwise any failure is
            // final.
            if (dataQueueItem.Queue.UseRetries && dataQueueItem.Queue.MaxRetries > 0)
            {
                dataQueueItem.LastRetryTime = DateTime.UtcNow;
                // With MaxRetries 3 the counter goes null, 1, 2, 3 across failures and the fourth
                // failure, seeing 3, ends as Failed, giving at most MaxRetries retries after the
                // first attempt.
                if (dataQueueItem.CurrentRetryNumber is null || dataQueueItem.CurrentRetryNumber < dataQueueItem.Queue.MaxRetries)
                {
                    dataQueueItem.Status = QueueItemStatus.New;
                    if (dataQueueItem.CurrentRetryNumber is null)
                    {
                        dataQueueItem.CurrentRetryNumber = 1;
                    }
                    else
                    {
                        dataQueueItem.CurrentRetryNumber++;
                    }

                    // Moves the item one second after the newest New item in the same queue, so
                    // creation-time ordering puts it last; e.g. newest at 10:00:00 gives 10:00:01.
                    // With no New item the creation time stays as it is.
                    if (dataQueueItem.Queue.PutRetriedElementsAtTheEnd)
                    {
                        var queueItemCreationTimeMax = await db.FindAll<DataQueueItem>(w => w.DataQueueId == dataQueueItem.DataQueueId && w.Status == QueueItemStatus.New)
                            .Select(s => s.CreationTime)
                            .ToArrayAsync();

                        if (queueItemCreationTimeMax.Length > 0)
                        {
                            var lastCreationTime = queueItemCreationTimeMax.Max();
                            dataQueueItem.CreationTime = lastCreationTime.AddSeconds(1);
                        }
                    }

                    // RetryDelay is in seconds; the postpone date keeps PeekAsync from choosing
                    // the item until it passes.
                    if (dataQueueItem.Queue.RetryDelay > 0)
                    {
                        dataQueueItem.PostponeDate = DateTime.UtcNow.AddSeconds(dataQueueItem.Queue.RetryDelay);
                    }
                }
                else
                {
                    dataQueueItem.SetFinalizationData(QueueItemStatus.Failed, _dateTimeProvider.Now);
                }
            }
            else
            {
                dataQueueItem.SetFinalizationData(QueueItemStatus.Failed, _dateTimeProvider.Now);
            }
        }
        else
        {
            dataQueueItem.SetFinalizationData(QueueItemStatus.Processed, _dateTimeProvider.Now);

            // SLA is judged only on success and only when positive, by comparing DurationTotal as
            // it stands after SetFinalizationData with SlaTotal; e.g. 75 against 60 flags it.
            if (dataQueueItem.SlaTotal is { } b && b > 0)
            {
                var itemSlaTotalDuration = dataQueueItem.DurationTotal;
                if (itemSlaTotalDuration > dataQueueItem.SlaTotal)
                {
                    dataQueueItem.SlaTotalFailed = true;
                }
            }
        }

        // Adds this attempt's seconds to earlier attempts, e.g. 12.5 plus 30 gives 42.5; a null
        // ProcessStartTime makes .Value throw InvalidOperationException.
        dataQueueItem.DurationProcess = (dataQueueItem.DurationProcess ?? 0) + (DateTime.UtcNow - dataQueueItem.ProcessStartTime.Value).TotalSeconds;
        // Overwritten on success and failure alike, and may become null.
        dataQueueItem.OutputData = model.OutputData;
    }

    /// <summary>
    /// Throws QueueItemStatusException unless the status is in the shared cancellable set; an empty
    /// comment keeps the existing one.
    /// </summary>
    public void Cancel(DataQueueItem dataQueueItem, string? comment)
    {
        if (!QueueItemStatuses.AvailableForCancellation.Contains(dataQueueItem.Status))
        {
            throw new QueueItemStatusException("Queue item is already finished");
        }

        dataQueueItem.SetFinalizationData(QueueItemStatus.Canceled, _dateTimeProvider.Now);

        if (!string.IsNullOrEmpty(comment))
        {
            dataQueueItem.Comment = comment;
        }
    }

    /// <summary>
    /// Changes the entity only; nothing is saved here.
    /// </summary>
    public void SetComment(DataQueueItem dataQueueItem, string comment)
    {
        dataQueueItem.Comment = comment;
    }

    /// <summary>
    /// Copies only data, status, timing, SLA-failure and input fields; priority, comment,
    /// reference, error fields and retry state on the saved item are kept as they were.
    /// </summary>
    public void Update(
        IMasterDataBase db,
        DataQueueItem savedDataQueueItem,
        DataQueueItem newDataQueueItem)
    {
        savedDataQueueItem.Data = newDataQueueItem.Data;
        savedDataQueueItem.Status = newDataQueueItem.Status;
        savedDataQueueItem.ProcessStartTime = newDataQueueItem.ProcessStartTime;
        savedDataQueueItem.ProcessEndTime = newDataQueueItem.ProcessEndTime;
        savedDataQueueItem.DurationTotal = newDataQueueItem.DurationTotal;
        savedDataQueueItem.SlaTotalFailed = newDataQueueItem.SlaTotalFailed;
        savedDataQueueItem.InputData = newDataQueueItem.InputData;

        // Marks the entity for update on the caller's database without committing.
        db.Update(savedDataQueueItem);
    }

    /// <summary>
    /// Returns a Processing item to New with a new postpone date and priority; checks run in order
    /// and the first failure throws.
    /// </summary>
    public void Postpone(IMasterDataBase db, DataQueueItem dataQueueItem, DateTime postponeDate, int? priority)
    {
        if (dataQueueItem.Status != QueueItemStatus.Processing)
        {
            throw new Exception("Queue item is not in the processing status");
        }

        if (dataQueueItem.DeadlineDate is { } deadline && deadline < DateTime.UtcNow)
        {
            throw new Exception("Queue item has exceeded its deadline date");
        }

        // With no deadline the lifted comparison is false, so any future postpone date passes.
        if (postponeDate > dataQueueItem.DeadlineDate)
        {
            throw new Exception("Specified postpone date must be lower than item's deadline date");
        }

        // DateTime comparison ignores Kind, so the value is checked as if it were already UTC.
        if (postponeDate < DateTime.UtcNow)
        {
            throw new Exception("The value for \"postponeDate\" is not valid.");
        }

        // A null priority also throws, so callers must always pass 0, 1 or 2.
        if (priority is >= 0 and <= 2)
        {
            dataQueueItem.Priority = priority.Value;
        }
        else
        {
            throw new Exception("The value for \"priority\" should be in the range 0-2.");
        }

        dataQueueItem.Status = QueueItemStatus.New;
        // SpecifyKind relabels without converting, so the caller must pass a UTC value or the
        // stored time will be shifted.
        dataQueueItem.PostponeDate = DateTime.SpecifyKind(postponeDate, DateTimeKind.Utc);
        // Replaces any earlier processing duration with the time since ProcessStartTime instead of
        // adding to it.
        dataQueueItem.DurationProcess = (DateTime.UtcNow - dataQueueItem.ProcessStartTime!.Value).TotalSeconds;

        db.Update(dataQueueItem);
    }

    /// <summary>
    /// Counts with the same eligibility rules as PeekAsync but against the provider's clock, and
    /// only by exact reference; null or empty filters are ignored.
    /// </summary>
    public async Task<int> GetCountAsync(long? queueId, string? reference = null, int? priority = null, string? comment = null)
    {
        var currentDate = _dateTimeProvider.Now;

        return await _databaseFactory.CountAsync<DataQueueItem>(w => w.DataQueueId == queueId
            && w.Status == QueueItemStatus.New
            && (w.PostponeDate == null || w.PostponeDate < currentDate)
            && (w.DeadlineDate == null || w.DeadlineDate > currentDate)
            && (string.IsNullOrEmpty(reference) || w.Reference == reference)
            && (!priority.HasValue || w.Priority == priority.Value)
            && (string.IsNullOrEmpty(comment) || w.Comment == comment));
    }

    /// <summary>
    /// Priority is validated before any query runs; an empty status list means every status.
    /// </summary>
    public async Task<List<QueueItemApiData>> GetByFiltersAsync(DataQueue dataQueue, QueueItemsModelFilters filters)
    {
        ThrowExceptionIfPriorityStatusIncorrect(filters.Priority);

        var enumerable = await _databaseFactory.QueryAsync<DataQueueItem, QueueItemApiData>(async query =>
        {
            var statuses = filters.GetParsedStatuses();

            if (statuses.Any())
            {
                query = query.Where(w => statuses.Contains(w.Status));
            }

            query = query.Where(w => w.DataQueueId == filters.QueueId);

            if (filters.CreatedFrom.HasValue)
            {
                // CreatedFrom is inclusive and CreatedTo exclusive, so back-to-back windows do not
                // overlap.
                query = query.Where(w => w.CreationTime >= filters.CreatedFrom);
            }

            if (filters.CreatedTo.HasValue)
            {
                query = query.Where(w => w.CreationTime < filters.CreatedTo);
            }

            if (filters.Priority.HasValue)
            {
                query = query.Where(w => w.Priority == filters.Priority.Value);
            }

            if (!string.IsNullOrEmpty(filters.Reference))
            {
                query = !filters.UseReferenceStartsWith
                    ? query.Where(w => w.Reference == filters.Reference)
                    : query.Where(w => w.Reference.StartsWith(filters.Reference));
            }

            if (!string.IsNullOrEmpty(filters.Comment))
            {
                query = query.Where(w => w.Comment == filters.Comment);
            }

            if (filters.ErrorType.HasValue)
            {
                query = query.Where(w => w.ErrorType == filters.ErrorType);
            }

            if (!string.IsNullOrEmpty(filters.ErrorComment))
            {
                query = query.Where(w => w.ErrorComment == filters.ErrorComment);
            }

            // Ordering by Id before Skip/Take keeps pages stable; e.g. Skip 50 and Take 25 returns
            // the 51st to 75th items by id.
            var pagedQuery = query
                .Include(i => i.Queue)
                .OrderBy(o => o.Id)
                .Skip(filters.Skip)
                .Take(filters.Take);

            return await pagedQuery
                .Select(s => new QueueItemApiData
                {
                    Id = (int)s.Id,
                    Status = s.Status,
                    CreationTime = s.CreationTime,
                    ProcessEndTime = s.ProcessEndTime,
                    Data = s.Data,
                    Priority = s.Priority,
                    PostponeDate = s.PostponeDate,
                    DeadlineDate = s.DeadlineDate,
                    Comment = s.Comment,
                    Reference = s.Reference,
                    ErrorType = s.ErrorType,
                    ErrorComment = s.ErrorComment,
                    ErrorDetails = s.ErrorDetails,
                    CurrentRetryNumber = s.CurrentRetryNumber,
                    LastRetryTime = s.LastRetryTime,
                    ProcessStartTime = s.ProcessStartTime,
                    InputData = s.InputData,
                    OutputData = s.OutputData,
                    Table = s.Table,
                    DurationProcess = s.DurationProcess,
                    DurationTotal = s.DurationTotal,
                    SlaTotal = s.SlaTotal,
                    SlaTotalFailed = s.SlaTotalFailed,
                    MaxQueueRetries = s.Queue.MaxRetries
                })
                .ToListAsync();
        });

        return enumerable.ToList();
    }

    public async Task<QueueItemApiData> GetQueueItemApiDataAsync(long queueItemId)
    {
        var queueItem = await _databaseFactory.GetByIdOrThrowAsync<DataQueueItem>(queueItemId);

        return GetQueueItemApiData(queueItem);
    }

    /// <summary>
    /// Reads Queue.MaxRetries, so the Queue navigation must be loaded or this throws.
    /// </summary>
    public QueueItemApiData GetQueueItemApiData(DataQueueItem queueItem)
    {
        return new QueueItemApiData
        {
            Id = (int)queueItem.Id,
            Status = queueItem.Status,
            CreationTime = queueItem.CreationTime,
            ProcessEndTime = queueItem.ProcessEndTime,
            Data = queueItem.Data,
            Priority = queueItem.Priority,
            PostponeDate = queueItem.PostponeDate,
            DeadlineDate = queueItem.DeadlineDate,
            Comment = queueItem.Comment,
            Reference = queueItem.Reference,
            ErrorType = queueItem.ErrorType,
            ErrorComment = queueItem.ErrorComment,
            ErrorDetails = queueItem.ErrorDetails,
            CurrentRetryNumber = queueItem.CurrentRetryNumber,
            LastRetryTime = queueItem.LastRetryTime,
            ProcessStartTime = queueItem.ProcessStartTime,
            InputData = queueItem.InputData,
            OutputData = queueItem.OutputData,
            Table = queueItem.Table,
            DurationProcess = queueItem.DurationProcess,
            DurationTotal = queueItem.DurationTotal,
            SlaTotal = queueItem.SlaTotal,
            SlaTotalFailed = queueItem.SlaTotalFailed,
            MaxQueueRetries = queueItem.Queue.MaxRetries,
        };
    }

    /// <summary>
    /// Publishes the mapped state message first, with the provider's current time when time is
    /// null, then sends the hub update for the item id.
    /// </summary>
    public async Task NotifyQueueItemChangedAsync(long queueItemId, QueueItemStatus status, long dataQueueId, string? errorComment = null, DateTime? time = null)
    {
        await _queueStateEventObservable.PublishAsync(
            new DataQueueStateChangedMessage(dataQueueId, MapItemStatusToQueueStatus(status), queueItemId, errorComment, time ?? _dateTimeProvider.Now));

        await _dataEventHubService.DataQueuesUpdateAsync(queueItemId);
    }

    /// <summary>
    /// Returns false when another item in the queue with the same reference is in a checked status;
    /// by default Draft, New and Processing are checked.
    /// </summary>
    private async Task<bool> IsReferenceUniqueAsync(DataQueue queue, string reference)
    {
        var checkedStatuses = new List<QueueItemStatus>
        {
            QueueItemStatus.Draft,
            QueueItemStatus.New,
            QueueItemStatus.Processing
        };

        if (queue.UseUniqueStrategy && !string.IsNullOrEmpty(queue.UniqueStatuses))
        {
            // Names are comma-separated and parsed case-sensitively; an unknown name makes
            // Enum.Parse throw ArgumentException.
            checkedStatuses = queue.UniqueStatuses!
                .Split(",")
                .Select(Enum.Parse<QueueItemStatus>)
                .ToList();
        }

        var checkedStatusesWithoutFailed = checkedStatuses
            .Except(new List<QueueItemStatus>() { QueueItemStatus.Failed });

        // Failed items block only when Failed is listed and their ErrorType differs from the
        // queue's FailedQueueItemErrorType; e.g. with "New,Failed" a failed duplicate of that
        // configured type is ignored, any other failed duplicate blocks.
        return !await _databaseFactory.HasAnyAsync<DataQueueItem>(a => a.DataQueueId == queue.Id &&
                      (checkedStatusesWithoutFailed.Contains(a.Status) ||
                          checkedStatuses.Contains(QueueItemStatus.Failed) &&
                          a.Status == QueueItemStatus.Failed &&
                          a.ErrorType != queue.FailedQueueItemErrorType)
                      && a.Reference == reference);
    }

    /// <summary>
    /// Inserts one New item in its own committed transaction, converting postpone and deadline to
    /// UTC.
    /// </summary>
    private async Task<DataQueueItem> CreateQueueItemAsync(
        long queueId,
        string data,
        int? itemSlaTotal,
        int priority = 1,
        DateTime? postponeDate = null,
        DateTime? deadlineDate = null,
        string? comment = null,
        string? reference = null,
        string? inputData = null,
        string? table = null)
    {
        return await _databaseFactory.RunInTransactionAsync(async db =>
        {
            var queueItem = new DataQueueItem
            {
                CreationTime = _dateTimeProvider.Now,
                DataQueueId = queueId,
                Status = QueueItemStatus.New,
                Data = data,
                Priority = priority,
                PostponeDate = postponeDate?.ToUniversalTime(),
                DeadlineDate = deadlineDate?.ToUniversalTime(),
                Comment = comment,
                Reference = reference,
                InputData = inputData,
                Table = table,
                SlaTotal = itemSlaTotal
            };
            db.Insert(queueItem);

            await db.CommitAsync();

            return queueItem;
        });
    }

    private async Task UpdateQueueItemByQueueSettings(DataQueue queue, PushDraftQueueItemModel queueItem)
    {
        // Unlike EnqueueAsync, a zero or negative item SLA is cleared rather than replaced by the
        // queue SLA; only a null one falls back, e.g. null with queue 30 gives 30, while 0 gives
        // null.
        if (queueItem.SlaTotal is { } b and < 1)
        {
            queueItem.SlaTotal = null;
        }
        else if (queueItem.SlaTotal is null && queue.SlaTotal is { } queueSla && queueSla > 0)
        {
            queueItem.SlaTotal = queue.SlaTotal;
        }

        queueItem.PostponeDate = queueItem.PostponeDate?.ToUniversalTime();

        // Same deadline fallback as EnqueueAsync, but based on DateTime.UtcNow rather than the
        // date-time provider.
        if (queueItem.DeadlineDate.HasValue)
        {
            queueItem.DeadlineDate = queueItem.DeadlineDate.Value.ToUniversalTime();
        }
        else
        {
            if (queue.MaxProcessingTime > 0)
            {
                queueItem.DeadlineDate = DateTime.UtcNow.AddMinutes(queue.MaxProcessingTime);
            }
            else
            {
                var setting = (await _settingsService.GetSettingAsync(SettingType.DefaultDataQueueItemAwaitingTime)).ToInt();
                if (setting >= 0)
                {
                    if (setting > 0)
                    {
                        queueItem.DeadlineDate = DateTime.UtcNow.AddHours(setting);
                    }
                }
                else
                {
                    queueItem.DeadlineDate = DateTime.UtcNow.AddHours(24);
                }
            }
        }
    }

    /// <summary>
    /// Null passes; only values outside 0 to 2 throw.
    /// </summary>
    private static void ThrowExceptionIfPriorityStatusIncorrect(int? priorityStatus)
    {
        if (priorityStatus is < 0 or > 2)
        {
            throw new Exception("Priority should not be less than 0 and more than 2");
        }
    }

    /// <summary>
    /// Draft and any status without an arm map to None.
    /// </summary>
    private static DataQueueStatus MapItemStatusToQueueStatus(QueueItemStatus itemStatus)
    {
        return itemStatus switch
        {
            QueueItemStatus.New => DataQueueStatus.Added,
            QueueItemStatus.Processing => DataQueueStatus.InProgress,
            QueueItemStatus.Processed => DataQueueStatus.Completed,
            QueueItemStatus.Failed => DataQueueStatus.Failed,
            QueueItemStatus.Canceled => DataQueueStatus.Canceled,
            QueueItemStatus.TimedOut => DataQueueStatus.Expired,
            _ => DataQueueStatus.None
        };
    }
}
