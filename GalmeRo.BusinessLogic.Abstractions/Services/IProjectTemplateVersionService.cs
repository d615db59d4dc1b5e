using GalmeRo.Common.Attributes;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.BusinessLogic.Abstractions.Models.RpaProjects;
using GalmeRo.BusinessLogic.Abstractions.Models.RpaProjectTemplates;

namespace GalmeRo.BusinessLogic.Abstractions.Services;

/// <summary>
/// Handles service for project template version management.
/// </summary>
[MasterService]
public interface IProjectTemplateVersionService
{
    /// <summary>
    /// Creates a new project version.
    /// </summary>
    /// <param name="context">Used context.</param>
    /// <param name="template">Template where version should be created.</param>
    /// <param name="templateVersionModel">Version object.</param>
    /// <returns>Created version.</returns>
    Task<RpaProjectTemplateVersion> CreateAsync(IMasterDataBase context, RpaProjectTemplate template, ProjectTemplateVersionModel templateVersionModel);

    /// <summary>
    /// Sets the specified project version as active for the given project.
    /// </summary>
    /// <param name="projectTemplateId">Template id.</param>
    /// <param name="selectedActiveVersionId">Project version id to set as active.</param>
    /// <returns>Task of the asynchronous operation.</returns>
    Task SetActiveVersionAsync(long projectTemplateId, long selectedActiveVersionId);

    /// <summary>
    /// Updates the specified version.
    /// The default file is not possible to update, it must create new version.
    /// </summary>
    /// <param name="templateVersion">Template version to update.</param>
    /// <returns>Task of new version.</returns>
    Task<RpaProjectTemplateVersion> UpdateAsync(ProjectTemplateVersionModel templateVersion);

    /// <summary>
    /// A version is found by template id plus version string; these overloads return the file as
    /// bytes or as a stream.
    /// </summary>
    Task<byte[]> GetFileAsync(long templateId, string version);

    Task<Stream> GetFileStreamAsync(long templateId, string version);

    /// <summary>
    /// Overload for when the version entity is already loaded, avoiding a second lookup.
    /// </summary>
    Task<Stream> GetFileStreamAsync(RpaProjectTemplateVersion templateVersion);

    Task<RpaProjectTemplateVersion?> GetAsync(long templateId, string version);

    /// <summary>
    /// Gets the active version of the specified template.
    /// </summary>
    /// <param name="templateId">Id of the template.</param>
    Task<RpaProjectTemplateVersion?> GetActiveVersionAsync(long templateId);

    /// <summary>
    /// Gets the template version with the specified identifier.
    /// </summary>
    /// <param name="id">Id of the template version.</param>
    Task<RpaProjectTemplateVersion?> GetByIdAsync(long id);

    /// <summary>
    /// Finds the version that owns the stored file with this id.
    /// </summary>
    Task<RpaProjectTemplateVersion?> GetByFileIdAsync(Guid guid);

    /// <summary>
    /// Check if the version exists.
    /// </summary>
    /// <param name="templateId">Id of the template.</param>
    /// <param name="version">Version number.</param>
    Task<bool> VersionExistsAsync(long templateId, string version);

    /// <summary>
    /// Delete template version with the specified name.
    /// </summary>
    /// <param name="templateId">Id of the template.</param>
    /// <param name="version">Version number.</param>
    /// <returns>True if successful.</returns>
    Task<bool> DeleteAsync(long templateId, string version);

    /// <summary>
    /// Deletes the file associated with template version.
    /// </summary>
    /// <param name="versions">Collection to be deleted.</param>
    /// <returns>True if successful.</returns>
    Task<bool> DeleteAsync(ICollection<RpaProjectTemplateVersion> versions);
}
