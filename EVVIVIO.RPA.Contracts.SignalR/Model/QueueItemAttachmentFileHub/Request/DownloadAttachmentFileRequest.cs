/*
 * Identifies the attachment file, and its queue item, to download.
 */
namespace EVVIVIO.RPA.Contracts.SignalR.Model.QueueItemAttachmentFileHub.Request;

public class DownloadAttachmentFileRequest
{
    public long QueueItemId { get; set; }
    
    public long AttachmentFileId { get; set; }
}
