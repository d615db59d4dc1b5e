/*
 * Accepts attachment calls from authorised hub clients and turns each request's fields into
 * arguments for IQueueItemAttachmentFileService. Uploads arrive as a client-to-server stream of
 * byte chunks and downloads leave as a server-to-client stream of chunks. The other calls wrap the
 * service's results in the contract's response types.
 */
using System.Runtime.CompilerServices;
using EVVIVIO.RPA.Contracts.SignalR.Hubs;
using EVVIVIO.RPA.Contracts.SignalR.Model;
using EVVIVIO.RPA.Contracts.SignalR.Model.QueueItemAttachmentFileHub.Request;
using EVVIVIO.RPA.Contracts.SignalR.Model.QueueItemAttachmentFileHub.Response;
using GalmeRo.BusinessLogic.Abstractions.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.SignalR;

namespace GalmeRo.BusinessLogic.Hubs;

/// <summary>
/// Queue item attachments for agents, handed on to IQueueItemAttachmentFileService.
/// </summary>
[Authorize]
public class QueueItemAttachmentFileHub : Hub, IQueueItemAttachmentFileHub
{
    private readonly IQueueItemAttachmentFileService _queueItemAttachmentFileService;

    public QueueItemAttachmentFileHub(IQueueItemAttachmentFileService queueItemAttachmentFileService)
    {
        _queueItemAttachmentFileService = queueItemAttachmentFileService;
    }

    /// <summary>
    /// The chunks are gathered into one stream first, since the service reads it twice (hash, then
    /// storage).
    /// </summary>
    public async Task<AttachFileToQueueItemResponse> AttachFileToQueueItem(AttachFileToQueueItemRequest request,
        IAsyncEnumerable<byte[]> bytesOfFile)
    {
        // The whole upload is buffered in memory and positioned at its start; the buffer is
        // disposed when the method returns, after the service call has finished.
        await using var stream = await bytesOfFile.ToMemoryStreamAsync();
        var id = await _queueItemAttachmentFileService.AddFileToQueueItemAsync(request.QueueItemId, request.FileName, stream);
        return new AttachFileToQueueItemResponse { QueueItemAttachmentFileId = id };
    }

    public async Task<AttachExistFileToQueueItemResponse> AttachExistFileToQueueItem(AttachExistFileToQueueItemRequest request)
    {
        // Links an attachment file that is already stored to the queue item, so no bytes are sent;
        // the id the service returns fills the response.
        var id = await _queueItemAttachmentFileService.AttachExsistFileToQueueItemAsync(request.QueueItemId, request.AttachmentFileId);
        return new AttachExistFileToQueueItemResponse { QueueItemAttachmentFileId = id };
    }

    public async Task DeleteAttachmentFileFromQueueItem(DeleteAttachmentFileFromQueueItemRequest request)
    {
        await _queueItemAttachmentFileService.DeleteAttachmentFileFromQueueItemAsync(request.QueueItemId, request.AttachmentFileId);
    }

    public async Task<List<QueueItemAttachmentFileLightModel>> GetAttachmentFiles(GetAttachmentFilesRequest request)
    {
        var files = await _queueItemAttachmentFileService.GetAttachmentFilesAsync(request.QueueItemId);
        // Each stored file is projected onto the contract's light model, with its id cast to int.
        // The list is built before returning, so the client gets all entries in one reply.
        return files.Select(file => new QueueItemAttachmentFileLightModel
        {
            Id = (int)file.Id,
            Size = file.Size,
            NameWithExtension = file.NameWithExtension,
            HashSum = file.HashSum
        }).ToList();
    }

    public async IAsyncEnumerable<byte[]> DownloadAttachmentFile(DownloadAttachmentFileRequest request,
        [EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        // Only the content stream of the returned tuple is used; its first element is discarded.
        var (_, stream) = await _queueItemAttachmentFileService.DownloadAttachmentFileAsync(request.QueueItemId, request.AttachmentFileId);
        // await using on the existing variable closes the content stream when the download
        // finishes or the client cancels it.
        await using (stream)
        {
            // Each yielded chunk is a fresh array copied from the read buffer, so later reads do
            // not overwrite chunks already handed to SignalR.
            await foreach (var chunk in stream.ReadChunksAsync(cancellationToken))
            {
                yield return chunk;
            }
        }
    }
}
