/*
 * Names the queue item and file name; the bytes come separately as the call's stream.
 */
namespace EVVIVIO.RPA.Contracts.SignalR.Model.QueueItemAttachmentFileHub.Request;

public class AttachFileToQueueItemRequest
{
    public long QueueItemId { get; set; }
    
    public string FileName { get; set; }
}
