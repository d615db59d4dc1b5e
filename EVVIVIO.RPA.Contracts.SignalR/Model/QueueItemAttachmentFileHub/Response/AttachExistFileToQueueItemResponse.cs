/*
 * Id returned after an existing file is linked to a queue item.
 */
namespace EVVIVIO.RPA.Contracts.SignalR.Model.QueueItemAttachmentFileHub.Response;

public class AttachExistFileToQueueItemResponse
{
    public long QueueItemAttachmentFileId { get; set; }
}
