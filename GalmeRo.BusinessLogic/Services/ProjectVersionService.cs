/*
 * Creates project versions with their stored file and reads them back by project id and version
 * string. It can also return a project's active version or stream a version's file. Creation uses
 * the database context passed in by the caller and keeps the project's active version pointing at
 * a sensible version. Reads go through the database factory, and file content goes through the
 * stored entity service.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using GalmeRo.BusinessLogic.Abstractions.Models.RpaProjects;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Identity;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;


namespace GalmeRo.BusinessLogic.Services;

public class ProjectVersionService : IProjectVersionService
{
    private readonly ILogger _logger;
    private readonly IStoredEntityService _storedEntityService;
    private readonly IMasterDatabaseFactory _databaseFactory;

    public ProjectVersionService(
        IMasterDatabaseFactory databaseFactory,
        ILogger<ProjectVersionService> logger,
        IStoredEntityService storedEntityService)
    {
        _databaseFactory = databaseFactory;
        _logger = logger;
        _storedEntityService = storedEntityService;
    }

    public async Task<RpaProjectVersion> CreateAsync(IMasterDataBase context, RpaProject project, ProjectVersionModel projectVersionModel)
    {
        _logger.LogInformation("Start create project version @version for project @projectId", new { projectVersionModel.Version, ProjectId = project.Id });


        var version = projectVersionModel.CastToProjectVersions();
        version.Project = project;

        // A project with no active version yet makes the new one active even when the model does
        // not ask for it. So a project's first version is always active.
        if (projectVersionModel.IsActive || project.ActiveVersionId == null)
        {
            // Set through the navigation, so the version's id is filled in once it is stored.
            project.ActiveVersion = version;
        }

        return await _storedEntityService.CreateAsync(context, version, projectVersionModel.FileStream);
    }


    public async Task<RpaProjectVersion?> GetAsync(long projectId, string version)
    {
        // SingleAsync throws when no version or several versions match. Unlike the template
        // version lookup, that exception is not converted.
        return await _databaseFactory.QuerySingleAsync<RpaProjectVersion>(
            versions => versions.SingleAsync(x => x.ProjectId == projectId && x.Version == version));
    }

    public async Task<RpaProjectVersion?> GetActiveVersionAsync(long projectId, IMasterUser? customUser = null)
    {
        return await _databaseFactory.QuerySingleAsync<RpaProject, RpaProjectVersion>(async projects =>
        {
            // The project is loaded with its active version and that version's Setting included,
            // optionally as customUser. A missing project throws. A project without an active
            // version yields null.
            var project = await _databaseFactory.GetByIdOrThrowAsync(projectId, QueryInclude<RpaProject>.Define(p => p
                    .Include(x => x.ActiveVersion).ThenInclude(x => x.Setting)), customUser);

            return project.ActiveVersion;
        });
    }

    public async Task<Stream?> GetFileStreamAsync(long projectId, string version)
    {
        // A missing or duplicate version throws here before any file is requested.
        var templateVersion = await GetAsync(projectId, version);

        return await _storedEntityService.GetFileAsync(templateVersion);
    }
}
