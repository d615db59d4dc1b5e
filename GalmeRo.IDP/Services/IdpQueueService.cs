/*
 * Keeps a database-backed work queue of IdpQueueItem rows, each tied to a process and an IdpFile.
 * Items enter through AddItem in status Added. Workers call the status-filtered GetItem to claim
 * the oldest matching item by moving it to a new status, then record progress through SetStatus
 * and UpdateResult. Each write runs in its own transaction from the database factory.
 */
using Master.Common;
using Microsoft.EntityFrameworkCore;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Infrastructure;
using GalmeRo.IDP.Core.Interfaces;
using GalmeRo.IDP.Core.Models.Entities;
using GalmeRo.IDP.Core.SerializationTypes;
using System.Text.Json;

namespace GalmeRo.IDP.Services;

public class IdpQueueService : IIdpQueueService
{
    private readonly IMasterDatabaseFactory _databaseFactory;
    private readonly IDateTimeProvider _dateTimeProvider;

    public IdpQueueService(IMasterDatabaseFactory databaseFactory, IDateTimeProvider dateTimeProvider)
    {
        _databaseFactory = databaseFactory;
        _dateTimeProvider = dateTimeProvider;
    }

    /// <summary>
    /// Inserts the file and the queue item in one transaction and returns the item, whose new Guid
    /// is what the Guid overload of GetItem looks up.
    /// </summary>
    public async Task<IdpQueueItem> AddItem(long processId, IdpFile file)
    {
        return await _databaseFactory.RunInTransactionAsync<IdpQueueItem>(async db =>
        {
            // add file
            db.Insert(file);

            // idp queue item
            IdpQueueItem newIdpQueueItem = new()
            {
                Guid = Guid.NewGuid(),
                CreateDate = _dateTimeProvider.Now,
                File = file,
                ProcessId = processId,
                Status = IdpQueueItemStatus.Added
            };
            db.Insert(newIdpQueueItem);
            await db.CommitAsync();
            return newIdpQueueItem;
        });
    }

    /// <summary>
    /// Claims the oldest item by CreateDate in currentStatus by writing newStatus to it. Without
    /// processName only items of Active processes qualify; with a name, the process status is not
    /// checked. Returns null on cancellation or when nothing matches.
    /// </summary>
    public async Task<IdpQueueItem?> GetItem(IdpQueueItemStatus currentStatus, IdpQueueItemStatus newStatus,
        CancellationToken token, string? processName = null)
    {
        while (true)
        {
            if (token.IsCancellationRequested)
            {
                return null;
            }
            IdpQueueItem? queueItem = await _databaseFactory.QuerySingleAsync<IdpQueueItem>(items =>

                items.Where(p => p.Status == currentStatus &&
                        (processName == null && p.Process.Status == IdpProcessStatus.Active
                            || p.Process.Name == processName))
                    .OrderBy(p => p.CreateDate)
                    .FirstOrDefaultAsync(token),
            QueryInclude<IdpQueueItem>.Define(x => x.Include(p => p.Process).Include(p => p.File))
        );

            if (queueItem == null)
            {
                return null;
            }

            // If SetStatus throws a DbUpdateConcurrencyException, this item is not returned and
            // the loop queries again, taking whichever item then matches first.
            try
            {
                await SetStatus(queueItem.Id, newStatus);
                return queueItem;
            }
            catch (DbUpdateConcurrencyException)
            {
                // try again
                continue;
            }
        }
    }

    public async Task<IdpQueueItem?> GetItem(Guid guid, CancellationToken token)
    {
        return await _databaseFactory.QuerySingleAsync<IdpQueueItem>(items =>
                items.FirstOrDefaultAsync(p => p.Guid == guid, token)
        );
    }

    public async Task<IdpQueueItem?> GetItem(long id, CancellationToken token)
    {
        return await _databaseFactory.QuerySingleAsync<IdpQueueItem>(items =>
            items.FirstOrDefaultAsync(p => p.Id == id, token)
        );
    }

    /// <summary>
    /// An unknown id changes nothing and raises no error. Moving to Finished stamps FinishedDate;
    /// moving to any other status leaves an earlier FinishedDate as it was.
    /// </summary>
    public async Task SetStatus(long id, IdpQueueItemStatus newStatus)
    {
        await _databaseFactory.RunInTransactionAsync(async db =>
        {
            // get item
            var item = await db.GetByIdAsync<IdpQueueItem>(id);

            if (item != null)
            {
                // set new status
                item.Status = newStatus;

                // set the finished date while required
                if (item.Status == IdpQueueItemStatus.Finished)
                {
                    item.FinishedDate = _dateTimeProvider.Now;
                }

                db.Update(item);
                await db.CommitAsync();
            }
        });
    }

    /// <summary>
    /// Overwrites ResultJson; a null result is stored as the JSON text null, and an unknown id is
    /// ignored.
    /// </summary>
    public async Task UpdateResult(long id, IdpTemplateResult? result)
    {
        await _databaseFactory.RunInTransactionAsync(async db =>
        {
            // get item
            var item = await db.GetByIdAsync<IdpQueueItem>(id);

            if (item != null)
            {
                // set result
                item.ResultJson = JsonSerializer.Serialize(result);

                db.Update(item);
                await db.CommitAsync();
            }
        });
    }
}
