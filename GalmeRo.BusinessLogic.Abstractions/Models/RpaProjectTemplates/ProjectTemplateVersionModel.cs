/*
 * Flat template version model that builds the two persisted entities. CastToTemplate fills the
 * template entity from TemplateId and the name, description, type and access group fields, with an
 * empty version list. CastToTemplateVersions fills the version entity and links it through
 * TemplateId.
 */
using GalmeRo.Common.Enums;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Abstractions.Models.RpaProjectTemplates;

public class ProjectTemplateVersionModel
{
    public long Id { get; set; }

    public long TemplateId { get; set; }

    public string? TemplateName { get; set; }

    public ProjectTemplateType TemplateType { get; set; }

    public string? FileName { get; set; }

    public FileType FileType { get; set; }

    public string? Description { get; set; }

    public string? Version { get; set; }

    public string? VersionDescription { get; set; }

    public bool IsActive { get; set; }

    public Stream? FileStream { get; set; }

    public long? AccessGroupId { get; set; }

    public bool HasDependencies { get; set; }

    public List<string>? PackageEntries { get; set; }

    /// <summary>
    /// This model's own Id is not copied anywhere; the template gets TemplateId as its Id, and
    /// FileStream, IsActive and PackageEntries go into neither entity.
    /// </summary>
    public RpaProjectTemplate CastToTemplate()
    {
        return new RpaProjectTemplate
        {
            Id = TemplateId,
            Name = TemplateName,
            Description = Description,
            TemplateType = TemplateType,
            TemplateVersions = [],
            AccessGroupId = AccessGroupId
        };
    }

    /// <summary>
    /// A null or empty Version becomes "1.0" and "2.3" stays "2.3"; only a null VersionDescription
    /// falls back to Description, so an empty one is kept.
    /// </summary>
    public RpaProjectTemplateVersion CastToTemplateVersions()
    {
        return new RpaProjectTemplateVersion
        {
            ProjectTemplateId = TemplateId,
            FileName = FileName,
            Version = string.IsNullOrEmpty(Version) ? "1.0" : Version,
            FileType = FileType,
            Description = VersionDescription ?? Description,
            HasDependencies = HasDependencies
        };
    }
}
