using System.ComponentModel.DataAnnotations;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.NuGetServer.Core.Entities;

/// <summary>
/// A stored package file of the NuGet feed, kept in the warehouse of dependency versions.
/// </summary>
public class NugetFile : IStoredEntity
{
    [Key]
    public long Id { get; set; }

    public FileType FileType { get; set; }

    public Guid? FileId { get; set; }

    public string HashSum { get; set; } = string.Empty;

    public long Size { get; set; }

    public long SettingId { get; set; }

    public WarehouseSetting? Setting { get; set; }

    public StoredFileData? FileData { get; set; }
}
