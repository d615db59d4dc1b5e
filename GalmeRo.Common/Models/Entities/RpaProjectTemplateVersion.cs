/*
 * Describes one stored file of a project template, with its version text, file metadata, storage
 * setting and audit fields, and builds its download name from the parent template's name.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Extensions;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.Entities;

/// <summary>
/// A stored file version of an <see cref="RpaProjectTemplate"/>.
/// </summary>
public class RpaProjectTemplateVersion : IVersionedStoredEntity, IAuditableEntity, ISoftDelete
{
    [Key]
    public long Id { get; set; }

    public long ProjectTemplateId { get; set; }
    public RpaProjectTemplate ProjectTemplate { get; set; }

    public string? FileName { get; set; }

    public string Version { get; set; }

    public string? Description { get; set; }

    public bool HasDependencies { get; set; }

    public FileType FileType { get; set; }

    public Guid? FileId { get; set; }
    /// <summary>
    /// Starts as an empty string, not null, until a hash is set.
    /// </summary>
    public string HashSum { get; set; } = string.Empty;
    public StoredFileData? FileData { get; set; }
    public long Size { get; set; }
    public long SettingId { get; set; }
    /// <summary>
    /// SettingId is always set, while this navigation is null until loaded.
    /// </summary>
    public WarehouseSetting? Setting { get; set; }

    public DateTime CreatedOn { get; set; }
    public string CreatedBy { get; set; }
    public DateTime? ModifiedOn { get; set; }
    public string? ModifiedBy { get; set; }

    public bool IsDeleted { get; set; }

    [NotMapped]
    public DateTime? DeletedAt { get; set; }

    /// <summary>
    /// ProjectTemplate must be loaded.
    /// </summary>
    [NotMapped]
    public string BaseEntityName => ProjectTemplate.Name;

    /// <summary>
    /// Example: template "Invoice", Version "1.2" and a FileType whose extension string is ".zip"
    /// give "Invoice.1.2.zip"; reading it with ProjectTemplate not loaded throws.
    /// </summary>
    [NotMapped]
    public string DownloadFileName => $"{BaseEntityName}.{Version}{FileType.ToExtensionString()}";
}
