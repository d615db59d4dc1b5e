/*
 * Names the queue item and the existing attachment file to link to it.
 */
namespace EVVIVIO.RPA.Contracts.SignalR.Model.QueueItemAttachmentFileHub.Request;

public class AttachExistFileToQueueItemRequest
{
    public long QueueItemId { get; set; }
    
    public long AttachmentFileId { get; set; }
}
