/*
 * Id returned after a file is uploaded and attached.
 */
namespace EVVIVIO.RPA.Contracts.SignalR.Model.QueueItemAttachmentFileHub.Response;

public class AttachFileToQueueItemResponse
{
    public long QueueItemAttachmentFileId { get; set; }
}
