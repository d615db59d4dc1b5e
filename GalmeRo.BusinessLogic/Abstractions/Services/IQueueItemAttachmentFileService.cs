using GalmeRo.Common.Models.Entities;

using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace GalmeRo.BusinessLogic.Abstractions.Services;

public interface IQueueItemAttachmentFileService
{
    /// <summary>
    /// Creates queue item attachment file
    /// </summary>
    /// <param name="queueItemId">QueueItem Id</param>
    /// <param name="fileName">Attachment name with extension</param>
    /// <param name="stream">File data to store in storage, need to support async reading</param>
    /// <exception cref="GalmeRo.Common.Infrastructure.Exceptions.ItemNotFoundException"></exception>
    /// <exception cref="Exceptions.BusinessLogicException"></exception>
    Task<long> AddFileToQueueItemAsync(long queueItemId, string fileName, Stream stream);
    /// <summary>
    /// Links an existing stored file to a queue item and returns that file's id; throws when the
    /// item is missing, not Draft or Processing, or already has that file id or name.
    /// </summary>
    Task<long> AttachExsistFileToQueueItemAsync(long queueItemId, long attachmentFileId);

    /// <summary>
    /// Deletes queue item attachment file
    /// </summary>
    /// <param name="queueItemId">QueueItem Id</param>
    /// <param name="attachmentFileId">File id</param>
    /// <returns>The task object representing the asynchronous operation.</returns>
    /// <exception cref="ItemNotFoundException"></exception>
    /// <exception cref="Exceptions.BusinessLogicException"></exception>
    Task DeleteAttachmentFileFromQueueItemAsync(long queueItemId, long attachmentFileId);

    /// <summary>
    /// Returns list of QueueItem attachment files
    /// </summary>
    Task<List<DataQueueItemAttachmentFile>> GetAttachmentFilesAsync(long queueItemId);

    /// <summary>
    /// Returns QueueItem with list of attachment files
    /// </summary>
    /// <param name="queueItemId">QueueItem Id</param>
    Task<DataQueueItem> GetQueueItemAttachmentFilesAsync(long queueItemId);

    /// <summary>
    /// Returns queue item file stream
    /// </summary>
    Task<(DataQueueItemAttachmentFile, Stream)> DownloadAttachmentFileAsync(long queueItemId, long attachmentFileId);
}
