/*
 * Attaches, detaches, lists and downloads files linked to queue items, where one stored file may
 * be shared by several queue items. Each method first loads the queue item with its attachments
 * and queue through the shared include, then validates it. Write operations require Draft or
 * Processing status, while reads accept any status. Checks run on entities read outside any
 * transaction. The change itself is then applied inside RunInTransactionAsync on entities reloaded
 * from that transaction's db. File content goes through the stored entity service: it is written
 * when a new file is created, and removed only after the database no longer links the file to any
 * queue item.
 */
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Exceptions;
using GalmeRo.Common.Exceptions;
using GalmeRo.Common.Extensions;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Infrastructure.Exceptions;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace GalmeRo.BusinessLogic.Services;

public class QueueItemAttachmentFileService : IQueueItemAttachmentFileService
{
    private readonly IStoredEntityService _storedEntityService;
    private readonly IMasterDatabaseFactory _masterDatabaseFactory;
    private readonly IAuditHelperService _auditHelperService;
    private readonly ILogger<IQueueItemAttachmentFileService> _logger;

    /// <summary>
    /// Shared include used by every method here: it loads the attachment list that the duplicate
    /// and membership checks read, plus the queue and its access group.
    /// </summary>
    private readonly QueryInclude<DataQueueItem> _includeAttachmentFile = QueryInclude<DataQueueItem>.Define(queueItem => queueItem
        .Include(qi => qi.AttachmentFiles)
        .Include(qi => qi.Queue)
            .ThenInclude(q => q.AccessGroup));

    public QueueItemAttachmentFileService(
        IStoredEntityService storedEntityService,
        IMasterDatabaseFactory masterDatabaseFactory,
        IAuditHelperService auditHelperService,
        ILogger<IQueueItemAttachmentFileService> logger)
    {
        _storedEntityService = storedEntityService;
        _masterDatabaseFactory = masterDatabaseFactory;
        _auditHelperService = auditHelperService;
        _logger = logger;
    }

    public async Task<long> AddFileToQueueItemAsync(long queueItemId, string fileName, Stream stream)
    {
        DataQueueItem queueItem = await _masterDatabaseFactory.GetByIdAsync(queueItemId, _includeAttachmentFile);
        ThrowExceptionIfQueueItemInvalid(queueItem);

        // Names are compared with their extension, so 'a.txt' and 'a.pdf' can both be attached;
        // the string comparison is exact.
        if (queueItem.AttachmentFiles.Exists(a => a.NameWithExtension == fileName))
        {
            throw new BusinessLogicException("QueueItem already contains a file with that name");
        }

        DataQueueItemAttachmentFile attachmentFile = new DataQueueItemAttachmentFile(fileName);

        // The hash, together with name and extension, identifies content that is already stored,
        // so an upload identical to an existing file reuses that row instead of storing a second
        // copy.
        string hashSum = stream.ComputeHash();

        DataQueueItemAttachmentFile? identicalAttachmentFile = await _masterDatabaseFactory.QuerySingleAsync<DataQueueItemAttachmentFile>(async items =>
            await items.Where(af => af.Name == attachmentFile.Name
                     && af.FileExtension == attachmentFile.FileExtension
                     && af.HashSum == hashSum)
                .FirstOrDefaultAsync());

        // Reuse goes through AttachExsistFileToQueueItemAsync, which reloads and re-validates the
        // queue item and returns the existing file's Id rather than a new one.
        if (identicalAttachmentFile != null)
        {
            await AttachExsistFileToQueueItemAsync(queueItemId, identicalAttachmentFile.Id);

            return identicalAttachmentFile.Id;
        }

        // Content is stored and the link is added inside one transaction. The queue item is
        // reloaded from db so that the new file is added through that transaction's entity; the
        // returned Id is read after the transaction completes.
        await _masterDatabaseFactory.RunInTransactionAsync(async db =>
        {
            await _storedEntityService.CreateAsync(db, attachmentFile, stream);

            queueItem = await db.GetByIdAsync<DataQueueItem>(queueItemId);

            queueItem.AttachmentFiles.Add(attachmentFile);

            await db.CommitAsync();
        });

        return attachmentFile.Id;
    }

    public async Task<long> AttachExsistFileToQueueItemAsync(long queueItemId, long attachmentFileId)
    {
        DataQueueItem queueItem = await _masterDatabaseFactory.GetByIdAsync(queueItemId, _includeAttachmentFile);
        ThrowExceptionIfQueueItemInvalid(queueItem);

        // Rejects a second link to the same file. The name check below also rejects a different
        // file whose Name equals one already attached; the extension is not compared there.
        if (queueItem.AttachmentFiles.Exists(file => file.Id == attachmentFileId))
        {
            throw new BusinessLogicException("QueueItem already contains a file with that Id");
        }

        // Throws ItemNotFoundException when no file has that Id, before any transaction starts.
        DataQueueItemAttachmentFile attachmentFile = await _masterDatabaseFactory.GetByIdAsync<DataQueueItemAttachmentFile>(attachmentFileId)
            ?? throw new ItemNotFoundException("File not found in database");

        if (queueItem.AttachmentFiles.Exists(file => file.Name == attachmentFile.Name))
        {
            throw new BusinessLogicException("QueueItem already contains the file with that name");
        }

        await _masterDatabaseFactory.RunInTransactionAsync(async db =>
        {
            // Both entities are reloaded from the transaction's db, so the link is made on
            // entities of that context rather than on the ones loaded for the checks.
            queueItem = await db.GetByIdAsync<DataQueueItem>(queueItemId, _includeAttachmentFile);
            DataQueueItemAttachmentFile file = await db.GetByIdAsync<DataQueueItemAttachmentFile>(attachmentFileId);

            queueItem.AttachmentFiles.Add(file);
            await db.CommitAsync();
        });

        return attachmentFileId;
    }

    public async Task DeleteAttachmentFileFromQueueItemAsync(long queueItemId, long attachmentFileId)
    {
        DataQueueItem queueItem = await _masterDatabaseFactory.GetByIdAsync<DataQueueItem>(queueItemId, _includeAttachmentFile);
        ThrowExceptionIfQueueItemInvalid(queueItem);

        // Only a file linked to this queue item can be detached; otherwise ItemNotFoundException
        // is thrown.
        if (!queueItem.AttachmentFiles.Exists(af => af.Id == attachmentFileId))
        {
            throw new ItemNotFoundException("File don't attachment to QueueItem");
        }

        DataQueueItemAttachmentFile attachmentFile = await _masterDatabaseFactory.GetByIdAsync(
            attachmentFileId,
            QueryInclude<DataQueueItemAttachmentFile>.Define(af => af.Include(a => a.DataQueueItems)));

        // Removing this item from the file's in-memory link list shows whether any other queue
        // item still uses the file. Example: a file linked to items 5 and 7 and detached from 5
        // leaves [7], Count 1, so only the link is removed. Detaching it again from 7 leaves an
        // empty list, and both the file row and its content are deleted.
        attachmentFile.DataQueueItems.RemoveAll(qi => qi.Id == queueItem.Id);
        bool shouldDeleteFile = attachmentFile.DataQueueItems.Count == 0;
        DataQueueItemAttachmentFile? fileToDelete = shouldDeleteFile ? attachmentFile : null;

        await _masterDatabaseFactory.RunInTransactionAsync(async db =>
        {
            queueItem = await db.GetByIdAsync<DataQueueItem>(queueItemId, _includeAttachmentFile);

            DataQueueItemAttachmentFile af = queueItem.AttachmentFiles.First(af => af.Id == attachmentFileId);
            queueItem.AttachmentFiles.Remove(af);
            if (shouldDeleteFile)
            {
                db.Remove(af);
            }

            await db.CommitAsync();
        });

        // Audit, log and content deletion run only after the transaction has completed. The stored
        // content is removed last, so if the database step throws, the content stays in storage.
        await _auditHelperService.AddAuditRecord(LoggableAction.Delete, nameof(DataQueueItemAttachmentFile), queueItemId, "Queue item attachment was deleted successfully");
        _logger.LogInformation("Queue item attachment was successfully deleted. ID: {queueItemId}", queueItemId);

        if (fileToDelete != null)
        {
            await _storedEntityService.DeleteFileAsync(fileToDelete);
        }
    }

    public async Task<List<DataQueueItemAttachmentFile>> GetAttachmentFilesAsync(long queueItemId)
    {
        // Reads use GetByIdOrThrowAsync and pass false, so a missing item still throws but an item
        // in any status can be listed.
        DataQueueItem queueItem = await _masterDatabaseFactory.GetByIdOrThrowAsync(queueItemId, _includeAttachmentFile);
        ThrowExceptionIfQueueItemInvalid(queueItem, false);
        return queueItem.AttachmentFiles;
    }

    public async Task<DataQueueItem> GetQueueItemAttachmentFilesAsync(long queueItemId)
    {
        DataQueueItem queueItem = await _masterDatabaseFactory.GetByIdOrThrowAsync(queueItemId, _includeAttachmentFile);
        ThrowExceptionIfQueueItemInvalid(queueItem, false);

        return queueItem;
    }

    public async Task<(DataQueueItemAttachmentFile dataQueueItemAttachmentFile, Stream stream)> DownloadAttachmentFileAsync(long queueItemId, long attachmentFileId)
    {
        DataQueueItem queueItem = await _masterDatabaseFactory.GetByIdAsync(queueItemId, _includeAttachmentFile);
        ThrowExceptionIfQueueItemInvalid(queueItem, false);

        DataQueueItemAttachmentFile attachmentFile = queueItem.AttachmentFiles.Find(af => af.Id == attachmentFileId)
            ?? throw new ItemNotFoundException("File don't attachment to QueueItem");

        // The file's WarehouseSetting is loaded and set on the entity before that entity is passed
        // to GetFileAsync; the same entity is returned to the caller with the setting filled in.
        attachmentFile.Setting = await _masterDatabaseFactory.GetByIdAsync<WarehouseSetting>(attachmentFile.SettingId);

        Stream stream = await _storedEntityService.GetFileAsync(attachmentFile);

        return (attachmentFile, stream);
    }

    /// <summary>
    /// A null item always raises ItemNotFoundException. The status rule applies only when
    /// checkDraftOrProcessingStatus is true, which is the default the three modifying methods use.
    /// </summary>
    private static void ThrowExceptionIfQueueItemInvalid(DataQueueItem? queueItem, bool checkDraftOrProcessingStatus = true)
    {
        if (queueItem == null)
        {
            throw new ItemNotFoundException("QueueItem not found in database");
        }
        if (checkDraftOrProcessingStatus && queueItem.Status is not QueueItemStatus.Draft and not QueueItemStatus.Processing)
        {
            throw new BusinessLogicException("QueueItem must have a status 'Draft' or 'Processing'");
        }
    }
}
