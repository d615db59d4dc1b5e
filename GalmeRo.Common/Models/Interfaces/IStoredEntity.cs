using System.IO;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.Common.Models.Interfaces;

/// <summary>
/// An entity whose file is kept in a warehouse (see WarehouseSetting). FileData holds the content
/// only when the file is stored in the master database.
/// </summary>
public interface IStoredEntity : IEntity
{
    FileType FileType { get; }

    Guid? FileId { get; set; }

    string HashSum { get; set; }

    long Size { get; set; }

    long SettingId { get; set; }

    WarehouseSetting? Setting { get; set; }

    StoredFileData? FileData { get; set; }

    /// <summary>
    /// An entity without file data gives an empty stream.
    /// </summary>
    Stream GetFileStream() => new MemoryStream(FileData?.Data ?? []);

    /// <summary>
    /// Copies the stream from its start into FileData.
    /// </summary>
    void SaveFile(Stream stream)
    {
        using var memoryStream = new MemoryStream();
        stream.Position = 0;
        stream.CopyTo(memoryStream);
        FileData ??= new StoredFileData();
        FileData.Data = memoryStream.ToArray();
    }
}
