/*
 * Reads and changes RPA projects and their versions through the master database factory. Access is
 * narrowed by the current user, and "latest" is decided by semantic version order. Version lookups
 * fall back in steps: an explicit version string, then the highest parsed version, or for a work
 * definition a pinned version id, then the project's active version. Uploading a version runs in
 * one transaction, so the new version and any active-version change are committed together.
 */
using Microsoft.EntityFrameworkCore;
using NuGet.Versioning;
using GalmeRo.BusinessLogic.Abstractions.Models.RpaProjects;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Identity;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Infrastructure.Exceptions;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.BusinessLogic.Services;

public class ProjectService : VersionedStoredEntityService<RpaProject, RpaProjectVersion>, IProjectService
{
    private readonly IMasterDatabaseFactory _databaseFactory;
    private readonly IProjectVersionService _projectVersionService;
    private readonly IMasterUser _user;

    public ProjectService(
        IMasterDatabaseFactory databaseFactory,
        IStoredEntityService storedEntityService,
        IProjectVersionService projectVersionService,
        IMasterUser user) : base(databaseFactory, storedEntityService)
    {
        _databaseFactory = databaseFactory;
        _projectVersionService = projectVersionService;
        _user = user;
    }

    public async Task<IEnumerable<RpaProject>> GetAllAsync(string accessGroupName, bool? isPrivate)
    {
        return await _databaseFactory.QueryAsync<RpaProject>(
            async projects =>
            {
                // An empty access group name means no group filter, and a null isPrivate returns
                // both kinds. Admins see everything; other users see public projects plus private
                // ones they created.
                return await projects
                    .Where(x => string.IsNullOrEmpty(accessGroupName) || x.AccessGroup.Name == accessGroupName)
                    .Where(x => _user.IsAdmin || !x.IsPrivate || x.CreatedBy == _user.Id)
                    .Where(x => isPrivate == null || isPrivate == x.IsPrivate)
                    .ToListAsync();
            },
            QueryInclude<RpaProject>.Define(i => i
                .Include(x => x.ProjectVersions)
                .Include(x => x.AccessGroup)));
    }

    public async Task<RpaProject> GetByIdAsync(long projectId)
    {
        return await _databaseFactory.GetByIdOrThrowAsync<RpaProject>(projectId,
            QueryInclude<RpaProject>.Define(x => x
                .Include(i => i.ProjectVersions)
                .Include(i => i.ActiveVersion)
                .Include(i => i.AccessGroup)));
    }

    public override async Task<RpaProjectVersion> FindVersionAsync(long projectId, string? version = null)
    {
        RpaProject? project = await _databaseFactory.GetByIdOrThrowAsync<RpaProject>(projectId, null, _user);

        // With no version given, the highest semantic version is used, then loaded like an
        // explicit one. The method throws ItemNotFoundException when the project has no versions
        // and InvalidOperationException when the requested version string does not exist.
        if (version == null)
        {
            RpaProjectVersion? latestVersion = GetHighestVersion(project);
            if (latestVersion == null)
            {
                throw new ItemNotFoundException($"Can't find version for project with Id: {projectId}");
            }

            version = latestVersion.Version;
        }

        Task<RpaProjectVersion?> GetVersionAsync(IQueryable<RpaProjectVersion> versions) =>
            versions.SingleOrDefaultAsync(x => x.ProjectId == projectId && x.Version == version);

        return await _databaseFactory.QuerySingleAsync<RpaProjectVersion>(GetVersionAsync,
            QueryInclude<RpaProjectVersion>.Define(pv => pv
                .Include(i => i.Project)
                .ThenInclude(t => t.AccessGroup)
                .Include(i => i.Setting))) ?? throw new InvalidOperationException($"Project version '{version}' not found for project with Id: {projectId}");
    }

    public async Task<RpaProjectVersion> GetVersionAsync(WorkDefinition workDefinition,
        IMasterUser? customUser = null)
    {
        // A version id pinned on the work definition takes precedence over whatever version is
        // currently active on the project.
        if (workDefinition.UsedProjectVersionId != null)
        {
            return await base.GetVersionAsync(workDefinition.UsedProjectVersionId.Value, customUser);
        }

        return await _projectVersionService.GetActiveVersionAsync(workDefinition.ProjectId, customUser);
    }

    public async Task<List<ProjectVersionModel>> GetVersionsAsync(long projectId)
    {
        return (await _databaseFactory.QueryAsync<RpaProjectVersion, ProjectVersionModel>(async versions => await versions
            .Where(x => x.ProjectId == projectId)
            .Select(x => new ProjectVersionModel
            {
                Id = x.Id,
                ProjectId = x.ProjectId,
                Version = x.Version
            }).ToListAsync()))!
            .ToList();
    }

    public async Task<bool> ProjectExistsAsync(long projectId)
    {
        // The not-found exception is turned into false, and any other exception still propagates.
        try
        {
            await _databaseFactory.GetByIdOrThrowAsync<RpaProject>(projectId);
        }
        catch (ItemNotFoundException)
        {
            return false;
        }

        return true;
    }

    public async Task<RpaProjectVersion> UploadVersionAsync(ProjectVersionModel projectVersionModel)
    {
        return await _databaseFactory.RunInTransactionAsync(async database =>
        {
            RpaProject project =
                await database.FindOrThrowAsync<RpaProject>(p => p.Id == projectVersionModel.ProjectId);

            // Any id sent by the caller is cleared before creation, so the upload always adds a
            // new version and never overwrites an existing one.
            projectVersionModel.Id = 0;
            RpaProjectVersion projectVersion = await _projectVersionService.CreateAsync(database, project, projectVersionModel);

            if (projectVersionModel.IsActive)
            {
                // This relies on the id CreateAsync gave the new version, and it is saved by the
                // same commit as the version itself.
                project.ActiveVersionId = projectVersion.Id;
            }

            await database.CommitAsync();

            return projectVersion;
        });
    }

    /// <summary>
    /// Versions are compared as NuGet semantic versions, so "1.10.0" beats "1.9.0", which plain
    /// string order would reverse. An empty list gives null, and a version string that does not
    /// parse makes Parse throw.
    /// </summary>
    private static RpaProjectVersion? GetHighestVersion(RpaProject project)
    {
        return project.ProjectVersions.MaxBy(v => NuGetVersion.Parse(v.Version));
    }
}
