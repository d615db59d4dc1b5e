using GalmeRo.Common.Attributes;
using GalmeRo.Common.Identity;
using GalmeRo.Common.Models.Entities;
using GalmeRo.BusinessLogic.Abstractions.Models.RpaProjects;

namespace GalmeRo.BusinessLogic.Abstractions.Services;

/// <summary>
/// Entity-level access to projects and their versions, shared with templates through the versioned
/// stored entity contract.
/// </summary>
[MasterService]
public interface IProjectService : IVersionedStoredEntityService<RpaProject, RpaProjectVersion>
{
    /// <summary>
    /// Get all projects filtered by accessGroupName or private flag
    /// </summary>
    /// <param name="accessGroupName">Access group name</param>
    /// <param name="isPrivate">RPA Project private versions and name</param>
    /// <returns>List of Rpa Project</returns>
    Task<IEnumerable<RpaProject>> GetAllAsync(string? accessGroupName, bool? isPrivate);

    /// <summary>
    /// Get project by Id
    /// </summary>
    Task<RpaProject?> GetByIdAsync(long projectId);

    /// <summary>
    /// Get project version for Work Definition.
    /// Uses custom user to determine access group.
    /// </summary>
    Task<RpaProjectVersion?> GetVersionAsync(WorkDefinition workDefinition, IMasterUser? customUser = null);
    
    
    /// <summary>
    /// Get all project versions.
    /// </summary>
    /// <returns>List of project versions.</returns>
    Task<List<ProjectVersionModel>> GetVersionsAsync(long projectId);

    /// <summary>
    /// Stores a new version from the model and returns the persisted version entity.
    /// </summary>
    Task<RpaProjectVersion> UploadVersionAsync(ProjectVersionModel projectVersionModel);

    Task<bool> ProjectExistsAsync(long projectId);
}
