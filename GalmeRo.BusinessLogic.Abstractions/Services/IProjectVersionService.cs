using GalmeRo.Common.Attributes;
using GalmeRo.Common.Identity;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.BusinessLogic.Abstractions.Models.RpaProjects;

namespace GalmeRo.BusinessLogic.Abstractions.Services;

/// <summary>
/// Handles service for project version management.
/// </summary>
[MasterService]
public interface IProjectVersionService
{
    /// <summary>
    /// Creates new project version.
    /// </summary>
    /// <param name="context">Used context.</param>
    /// <param name="project">Project where version should be created.</param>
    /// <param name="projectVersionModel">Version instance.</param>
    /// <returns>Created version.</returns>
    Task<RpaProjectVersion> CreateAsync(IMasterDataBase context, RpaProject project, ProjectVersionModel projectVersionModel);

    /// <summary>
    /// A version is found by project id plus version string, in the same way as for templates.
    /// </summary>
    Task<Stream> GetFileStreamAsync(long projectId, string version);

    Task<RpaProjectVersion?> GetAsync(long projectId, string version);

    /// <summary>
    /// Get project active version.
    /// Project active version is read from project access group assigned to the version.
    /// If <paramref name="customUser"/> is provided and has admin access the version is loaded only based on the version access group.
    /// </summary>
    Task<RpaProjectVersion?> GetActiveVersionAsync(long projectId, IMasterUser? customUser = null);
}
