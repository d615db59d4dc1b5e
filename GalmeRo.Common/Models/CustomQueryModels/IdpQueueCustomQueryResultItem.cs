/*
 * Immutable record for one queue item row with its file name; equality compares every property by
 * value.
 */
namespace GalmeRo.Common.Models.CustomQueryModels;

public record IdpQueueCustomQueryResultItem
{
    public long IdpQueueItemId { get; init; }

    public Guid Guid { get; init; }

    /// <summary>
    /// The only member settable after construction; all the others are init-only.
    /// </summary>
    public long ProcessId { get; set; }

    public long IdpFileId { get; init; }

    public DateTime CreatedDate { get; init; }

    public int? Status { get; init; }

    public DateTime? FinishedDate { get; init; }

    public string FileName { get; init; }
}
