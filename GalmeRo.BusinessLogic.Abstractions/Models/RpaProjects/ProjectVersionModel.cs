/*
 * Flat project version model that builds the two persisted entities. CastToProject builds the
 * project entity keyed by ProjectId, with an empty version list, access group and privacy flag.
 * CastToProjectVersions builds the version entity, which keeps this model's own Id and links to
 * the project through ProjectId.
 */
using GalmeRo.Common.Enums;
using GalmeRo.Common.Models;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.BusinessLogic.Abstractions.Models.RpaProjects;

public class ProjectVersionModel : IPrivateItemModel
{
    public long Id { get; set; }

    public long ProjectId { get; set; }

    public string? ProjectName { get; set; }

    public string? EntryPoint { get; set; }

    public string? Description { get; set; }

    /// <summary>
    /// Not nullable in type, but it can be left unset; CastToProjectVersions turns null or empty
    /// into "1.0".
    /// </summary>
    public string Version { get; set; }

    public string? VersionDescription { get; set; }

    public bool IsActive { get; set; }

    public Stream? FileStream { get; set; }

    public long? AccessGroupId { get; set; }

    public bool HasDependencies { get; set; }

    public FileType FileType { get; set; }

    public DateTime CreatedOn { get; set; }

    public string CreatedBy { get; set; }

    public bool IsPrivate { get; set; }

    public List<string>? PackageEntries { get; set; }

    /// <summary>
    /// FileStream, IsActive, CreatedOn, CreatedBy and PackageEntries go into neither entity.
    /// </summary>
    public RpaProject CastToProject()
    {
        return new RpaProject
        {
            Id = ProjectId,
            Name = ProjectName,
            Description = Description,
            ProjectVersions = new List<RpaProjectVersion>(),
            AccessGroupId = AccessGroupId,
            IsPrivate = IsPrivate
        };
    }

    /// <summary>
    /// "" or null gives "1.0" and "2.3" stays "2.3"; only a null VersionDescription falls back to
    /// Description.
    /// </summary>
    public RpaProjectVersion CastToProjectVersions()
    {
        return new RpaProjectVersion
        {
            Id = Id,
            ProjectId = ProjectId,
            EntryPoint = EntryPoint,
            Version = string.IsNullOrEmpty(Version) ? "1.0" : Version,
            Description = VersionDescription ?? Description,
            HasDependencies = HasDependencies,
            FileType = FileType
        };
    }
}
