namespace GalmeRo.Common.Models.Entities;

/// <summary>
/// File content of an IStoredEntity kept in the master database; stored in the owner's own row
/// (owned type).
/// </summary>
public class StoredFileData
{
    public byte[] Data { get; set; } = [];
}
