/*
 * Identifies which attachment file to remove from which queue item.
 */
namespace EVVIVIO.RPA.Contracts.SignalR.Model.QueueItemAttachmentFileHub.Request;

public class DeleteAttachmentFileFromQueueItemRequest
{
    public long QueueItemId { get; set; }
    
    public long AttachmentFileId { get; set; }
}
