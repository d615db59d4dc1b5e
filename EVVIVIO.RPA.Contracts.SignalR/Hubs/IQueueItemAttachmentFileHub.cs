/*
 * Attachment operations on queue items: upload a file as a stream of byte chunks, link a file that
 * already exists by id, unlink it, list summaries, and download content as chunks. Every request
 * names its queue item, and both attach calls answer with a QueueItemAttachmentFileId.
 */
using EVVIVIO.RPA.Contracts.SignalR.Model;
using EVVIVIO.RPA.Contracts.SignalR.Model.QueueItemAttachmentFileHub.Request;
using EVVIVIO.RPA.Contracts.SignalR.Model.QueueItemAttachmentFileHub.Response;

namespace EVVIVIO.RPA.Contracts.SignalR.Hubs;

public interface IQueueItemAttachmentFileHub
{
    Task<AttachFileToQueueItemResponse> AttachFileToQueueItem(AttachFileToQueueItemRequest request,
        IAsyncEnumerable<byte[]> bytesOfFile);

    Task<AttachExistFileToQueueItemResponse> AttachExistFileToQueueItem(AttachExistFileToQueueItemRequest request);

    Task DeleteAttachmentFileFromQueueItem(DeleteAttachmentFileFromQueueItemRequest request);

    Task<List<QueueItemAttachmentFileLightModel>> GetAttachmentFiles(
        GetAttachmentFilesRequest request);

    /// <summary>
    /// The token defaults to one that never cancels, so callers may omit it.
    /// </summary>
    IAsyncEnumerable<byte[]> DownloadAttachmentFile(
        DownloadAttachmentFileRequest request, CancellationToken cancellationToken = default);
}
