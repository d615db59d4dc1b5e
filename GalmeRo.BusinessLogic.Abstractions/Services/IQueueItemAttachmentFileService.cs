using GalmeRo.Common.Attributes;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.BusinessLogic.Abstractions.Services;

/// <summary>
/// Stores files and links them to queue items; one stored file can be attached to more than one
/// item.
/// </summary>
[MasterService]
public interface IQueueItemAttachmentFileService
{
    /// <summary>
    /// Adds and attaches file to queue item.
    /// </summary>
    /// <param name="queueItemId">Id of the queue item.</param>
    /// <param name="fileName">Name of the file.</param>
    /// <param name="stream">Stream of the file.</param>
    /// <returns>Task representing the asynchronous operation.</returns>
    Task<long> AddFileToQueueItemAsync(long queueItemId, string fileName, Stream stream);
    /// <summary>
    /// Attaches file to queue item.
    /// </summary>
    /// <returns>Task representing the asynchronous operation.</returns>
    Task<long> AttachExsistFileToQueueItemAsync(long queueItemId, long attachmentFileId);
    /// <summary>
    /// Deletes attachment file from queue item and all related entities.
    /// </summary>
    /// <param name="queueItemId">Id of the queue item.</param>
    /// <param name="attachmentFileId">Id of the attachment file.</param>
    Task DeleteAttachmentFileFromQueueItemAsync(long queueItemId, long attachmentFileId);

    /// <summary>
    /// Gets a list of attachment files for the specified work item.
    /// </summary>
    /// <param name="queueItemId">Id of the work item</param>
    /// <returns>List of attachment files</returns>
    Task<List<DataQueueItemAttachmentFile>> GetAttachmentFilesAsync(long queueItemId);

    /// <summary>
    /// Downloads attachment file for the specified queue item.
    /// </summary>
    /// <param name="queueItemId">Id of the queue item.</param>
    /// <param name="attachmentFileId">Id of the attachment file.</param>
    Task<(DataQueueItemAttachmentFile dataQueueItemAttachmentFile, Stream stream)> DownloadAttachmentFileAsync(long queueItemId, long attachmentFileId);

    /// <summary>
    /// Gets the queue item object.
    /// </summary>
    /// <param name="queueItemId">Id of the queue item.</param>
    /// <returns>Queue item object.</returns>
    Task<DataQueueItem?> GetQueueItemAttachmentFilesAsync(long queueItemId);
}
