/*
 * Describes a file attached to queue items, kept with its name and extension stored separately and
 * linked to stored file data and a warehouse setting. The string constructor splits a file name
 * into the two parts, and NameWithExtension joins them back.
 */
using GalmeRo.Common.Enums;
using GalmeRo.Common.Models.Interfaces;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace GalmeRo.Common.Models.Entities;

public sealed class DataQueueItemAttachmentFile : IStoredEntityWithExtension
{
    public long Id { get; set; }
    public required string Name { get; init; }
    public required string FileExtension { get; init; }
    public FileType FileType { get; set; } = FileType.AttachmentFile;

    public DataQueueItemAttachmentFile()
    {
    }

    [SetsRequiredMembers]
    public DataQueueItemAttachmentFile(string fileNameWithExtension)
    {
        Name = Path.GetFileNameWithoutExtension(fileNameWithExtension);
        var extension = Path.GetExtension(fileNameWithExtension);
        // Path.GetExtension includes the dot, so it is dropped: "report.pdf" gives name "report"
        // and extension "pdf", and "report" gives an empty extension.
        FileExtension = extension.Length > 1 ? extension[1..] : string.Empty;
    }

    public List<DataQueueItem> DataQueueItems { get; set; } = [];

    /// <summary>
    /// With an empty extension the name is returned without a trailing dot.
    /// </summary>
    public string NameWithExtension => FileExtension.Length > 0
        ? Name + "." + FileExtension
        : Name;

    public Guid? FileId { get; set; }
    public string HashSum { get; set; } = string.Empty;
    public StoredFileData? FileData { get; set; }

    public long Size { get; set; }
    public long SettingId { get; set; }
    public WarehouseSetting? Setting { get; set; }
}
