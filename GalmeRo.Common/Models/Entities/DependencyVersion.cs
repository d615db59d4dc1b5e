using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Extensions;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.Entities;

/// <summary>
/// A stored file version of a <see cref="Dependency"/>.
/// </summary>
public class DependencyVersion : IVersionedStoredEntity, IEntity
{
    [Key]
    public long Id { get; set; }

    public long DependencyId { get; set; }
    public Dependency Dependency { get; set; }

    public string Version { get; set; }

    /// <summary>
    /// Null when the version has no license.
    /// </summary>
    public long? LicenseId { get; set; }
    public DependencyLicense? License { get; set; }

    public List<DependencyVersionToAuthor> DependencyVersionsAuthors { get; set; }

    public DateTime CreatedOn { get; set; }

    public string CreatedBy { get; set; }

    public Guid? FileId { get; set; }
    public string HashSum { get; set; } = string.Empty;
    public StoredFileData? FileData { get; set; }
    public long Size { get; set; }
    public long SettingId { get; set; }
    public WarehouseSetting? Setting { get; set; }

    /// <summary>
    /// Versions take the file type of their dependency; Dependency must be loaded.
    /// </summary>
    [NotMapped]
    public FileType FileType => Dependency.FileType;

    [NotMapped]
    public string BaseEntityName => Dependency.Name;

    [NotMapped]
    public string DownloadFileName => $"{BaseEntityName}.{Version}{FileType.ToExtensionString()}";
}
