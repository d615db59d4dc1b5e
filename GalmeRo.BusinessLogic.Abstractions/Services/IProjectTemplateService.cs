using GalmeRo.Common.Attributes;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.BusinessLogic.Abstractions.Models.RpaProjects;
using GalmeRo.BusinessLogic.Abstractions.Models.RpaProjectTemplates;

namespace GalmeRo.BusinessLogic.Abstractions.Services;

/// <summary>
/// Service interface for managing project templates, including retrieval, template version handling,
/// creation, and deletion of project templates.
/// </summary>
[MasterService]
public interface IProjectTemplateService : IVersionedStoredEntityService<RpaProjectTemplate, RpaProjectTemplateVersion>
{
    /// <summary>
    /// Retrieves all project templates, optionally filtered by template type.
    /// </summary>
    /// <param name="templateType">The type of templates to include in the retrieval. Pass <c>null</c> to include all template types.</param>
    /// <returns>A collection of project templates filtered by the specified template type, or all templates if no filter is applied.</returns>
    Task<IEnumerable<RpaProjectTemplate>> GetAllAsync(ProjectTemplateType? templateType);

    /// <summary>
    /// Retrieves a project template by its unique identifier.
    /// </summary>
    /// <param name="templateId">The identifier of the project template to retrieve.</param>
    /// <returns>The project template with the specified identifier, or <c>null</c> if no such template exists.</returns>
    Task<RpaProjectTemplate?> GetByIdAsync(long templateId);

    /// <summary>
    /// Retrieves a specific version of a project template.
    /// </summary>
    /// <param name="templateId">The identifier of the project template.</param>
    /// <param name="version">The version of the template to retrieve. This parameter can be null to fetch the default or latest version.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains the specified version of the project template version, or null if it is not found.</returns>
    Task<RpaProjectTemplateVersion?> GetTemplateVersionAsync(long templateId, string? version = null);

    /// <summary>
    /// Asynchronously updates a project template with the specified details.
    /// </summary>
    /// <param name="templateModel">The model containing information about the project template to update.</param>
    /// <returns>A task representing the asynchronous update operation.</returns>
    Task UpdateAsync(ProjectTemplateModelEdit templateModel);

    /// <summary>
    /// Updates a project template version with the specified template version details.
    /// </summary>
    /// <param name="templateVersion">The template version details to update the project template version.</param>
    /// <returns>Task representing the asynchronous operation.</returns>
    Task<RpaProjectTemplateVersion> UpdateVersionAsync(ProjectTemplateVersionModel templateVersion);

    /// <summary>
    /// Sets the specified version as the active version for a given project template.
    /// </summary>
    /// <param name="projectTemplateId">The unique identifier of the project template.</param>
    /// <param name="selectedActiveVersionId">The unique identifier of the version to set as active.</param>
    /// <returns>A task that represents the asynchronous operation.</returns>
    Task SetActiveVersionAsync(long projectTemplateId, long selectedActiveVersionId);

    /// <summary>
    /// Deletes a project template with the specified template identifier.
    /// </summary>
    /// <param name="templateId">The identifier of the project template to delete.</param>
    /// <returns>The deleted project template, or null if the template with the specified identifier does not exist.</returns>
    Task<RpaProjectTemplate?> DeleteByIdAsync(long templateId);

    /// <summary>
    /// Deletes a specific version of a project template.
    /// </summary>
    /// <param name="versionId">The identifier of the project template version to delete.</param>
    /// <returns>The project template of the deleted version.</returns>
    Task<RpaProjectTemplate?> DeleteVersionByIdAsync(long versionId);

    /// <summary>
    /// Checks whether a project template with the specified identifier exists.
    /// </summary>
    /// <param name="templateId">The identifier of the project template to check.</param>
    /// <returns>True if the project template exists, otherwise false.</returns>
    Task<bool> TemplateExistsAsync(long templateId);

    /// <summary>
    /// Checks whether a project template with the specified name exists.
    /// </summary>
    /// <param name="templateName">The name of the project template to check.</param>
    /// <returns>True if the project template exists, otherwise false.</returns>
    Task<bool> TemplateExistsAsync(string templateName);
}
