/*
 * Attachment summary returned by the list call; the name must be set, and HashSum starts as
 * String.Empty rather than null.
 */
namespace EVVIVIO.RPA.Contracts.SignalR.Model;

public class QueueItemAttachmentFileLightModel
{
    public int Id { get; init; }
    public long Size { get; set; }
    public required string NameWithExtension { get; init; }
    public string HashSum { get; set; } = String.Empty;
}
