/*
 * Selects the queue item whose attachment files are listed.
 */
namespace EVVIVIO.RPA.Contracts.SignalR.Model.QueueItemAttachmentFileHub.Request;

public class GetAttachmentFilesRequest
{
    public long QueueItemId { get; set; }
}
