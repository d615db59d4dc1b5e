/*
 * Manages RPA project templates and their versions through the master database factory: listing
 * and filtering by type, lookups, edits, choosing the active version and deletion. Every write
 * runs inside RunInTransactionAsync and commits explicitly, while reads go through QueryAsync or
 * lookups by id. A version lookup takes an explicit version string or falls back to the highest
 * version compared as a NuGet version. Deleting a whole template also deletes the stored files of
 * its versions and writes an audit record. Deleting a single version is refused when it is the
 * version that SetActiveVersionAsync made active.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using GalmeRo.BusinessLogic.Exceptions.ProjectTemplate;
using GalmeRo.BusinessLogic.Abstractions.Models.RpaProjectTemplates;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Identity;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Infrastructure.Exceptions;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using NuGet.Versioning;

namespace GalmeRo.BusinessLogic.Services;

/// <summary>
/// Adds template-level operations to the shared versioned base, which receives the same database
/// factory and stored-entity service held here.
/// </summary>
public class ProjectTemplateService : VersionedStoredEntityService<RpaProjectTemplate, RpaProjectTemplateVersion>, IProjectTemplateService
{
    private readonly IMasterDatabaseFactory _databaseFactory;
    /// <summary>
    /// The same instance is passed to the base; this class uses it only to delete the stored files
    /// of versions.
    /// </summary>
    private readonly IStoredEntityService _storedEntityService;
    private readonly IProjectTemplateVersionService _templateVersionService;
    private readonly IAuditHelperService _auditHelperService;
    private readonly ILogger<IProjectTemplateService> _logger;

    public ProjectTemplateService(
        IMasterDatabaseFactory databaseFactory,
        IStoredEntityService storedEntityService,
        IProjectTemplateVersionService templateVersionService,
        IAuditHelperService auditHelperService,
        ILogger<IProjectTemplateService> logger)
        : base(databaseFactory, storedEntityService)
    {
        _databaseFactory = databaseFactory;
        _storedEntityService = storedEntityService;
        _templateVersionService = templateVersionService;
        _auditHelperService = auditHelperService;
        _logger = logger;
    }

    public async Task<RpaProjectTemplate> DeleteByIdAsync(long templateId)
    {
        return await _databaseFactory.RunInTransactionAsync(async database =>
        {
            // The template must exist, otherwise the lookup throws and nothing is removed or
            // audited.
            var templateToDelete = await database.GetByIdOrThrowAsync<RpaProjectTemplate>(templateId);

            // The versions are copied to a list before Remove so the file loop afterwards works on
            // the versions as they were loaded, whatever removal does to the navigation
            // collection.
            var templateVersions = templateToDelete.TemplateVersions.ToList();

            database.Remove(templateToDelete);
            await database.CommitAsync();

            // Stored files for every version are deleted only after the template removal is
            // committed, so a failed commit leaves no rows whose files are gone.
            foreach (var file in templateVersions)
            {
                await _storedEntityService.DeleteFileAsync(file);
            }

            // Files kept in the database are cleared only when the versions are saved again.
            await database.CommitAsync();
            // The audit record and log entry are written only after both commits succeed, using
            // the id of the removed entity.
            await _auditHelperService.AddAuditRecord(LoggableAction.Delete, "ProjectTemplates", templateToDelete.Id,
                "Project template was deleted successfully");

            _logger.LogInformation("Project templates were successfully deleted. ID: {TemplateId}", templateToDelete.Id);

            return templateToDelete;
        });
    }

    /// <inheritdoc cref="IProjectTemplateService.DeleteVersionByIdAsync"/>
    public async Task<RpaProjectTemplate> DeleteVersionByIdAsync(long versionId)
    {
        var versionToDelete = await GetVersionAsync(versionId);

        // The && short-circuits: for the active version DeleteVersionAsync is never called and
        // deletePerformed is false. For example, with ActiveVersionId 5, deleting version 5
        // throws, while deleting version 6 removes it.
        var deletePerformed = versionToDelete.ProjectTemplate.ActiveVersionId != versionId
                           && await DeleteVersionAsync([versionToDelete]);

        if (deletePerformed)
        {
            return versionToDelete.ProjectTemplate;
        }

        // Reached only for the active version, because DeleteVersionAsync returns true whenever it
        // completes and its failures propagate as exceptions.
        throw new ActiveTemplateVersionDeleteException(versionToDelete.ProjectTemplateId);
    }

    private async Task<bool> DeleteVersionAsync(ICollection<RpaProjectTemplateVersion> versions)
    {
        return await _databaseFactory.RunInTransactionAsync(async database =>
        {
            // The versions are removed in one transaction, so either all of them go or none do.
            database.RemoveRange(versions);
            await database.CommitAsync();

            return true;
        });
    }

    public async Task<IEnumerable<RpaProjectTemplate>> GetAllAsync(ProjectTemplateType? templateType)
    {
        // A null templateType matches every row, so the call returns all templates; otherwise only
        // templates of that type are returned.
        return await _databaseFactory.QueryAsync<RpaProjectTemplate>(async templates =>
            await templates.Where(x => !templateType.HasValue || x.TemplateType == templateType).ToListAsync()
        );
    }

    public async Task<RpaProjectTemplate> GetByIdAsync(long templateId)
    {
        return await _databaseFactory.GetByIdAsync<RpaProjectTemplate>(templateId);
    }

    public async Task<RpaProjectTemplateVersion> GetTemplateVersionAsync(long templateId, string? version = null)
    {
        // A missing template throws here, before any version is looked up.
        var template = await _databaseFactory.GetByIdOrThrowAsync<RpaProjectTemplate>(templateId);

        if (version is null)
        {
            // A template without versions throws ItemNotFoundException. NuGetVersion.Parse throws
            // on a version string it cannot parse, so one malformed version makes the fallback
            // fail for the whole template.
            var highestVersion = GetHighestVersion(template);

            if (highestVersion is null)
            {
                throw new ItemNotFoundException($"Can't find version for template with Id: {templateId}");
            }

            version = highestVersion.Version;
        }

        // The resolved string is passed on as is, so an explicit version that does not exist is
        // handled by the version service.
        return await _templateVersionService.GetAsync(templateId, version);
    }

    /// <inheritdoc cref="ProjectTemplateService.GetVersionAsync"/>
    public override async Task<RpaProjectTemplateVersion> FindVersionAsync(long templateId, string? version = null)
    {
        var template = await _databaseFactory.GetByIdOrThrowAsync<RpaProjectTemplate>(templateId);

        if (version is null)
        {
            var highestVersion = GetHighestVersion(template);

            if (highestVersion is null)
            {
                throw new ItemNotFoundException($"Can't find version for template with Id: {templateId}");
            }

            version = highestVersion.Version;
        }

        // SingleAsync throws when no row matches or when more than one version of the template has
        // the same string. The includes load the parent template with its access group and the
        // version's setting, which callers can then read.
        return await _databaseFactory.QuerySingleAsync<RpaProjectTemplateVersion>(versions =>
                versions.SingleAsync(x => x.ProjectTemplateId == templateId && x.Version == version),
                QueryInclude<RpaProjectTemplateVersion>
                    .Define(v =>
                            v
                                .Include(i => i.ProjectTemplate)
                                    .ThenInclude(t => t.AccessGroup)
                                .Include(i => i.Setting)
                        )
        );
    }

    /// <inheritdoc cref="IProjectTemplateService.TemplateExistsAsync(long)"/>
    public async Task<bool> TemplateExistsAsync(long templateId)
    {
        try
        {
            _ = await _databaseFactory.GetByIdOrThrowAsync<RpaProjectTemplate>(templateId);
        }
        catch (ItemNotFoundException)
        {
            // Only a not-found result becomes false; any other exception still propagates.
            return false;
        }

        return true;
    }

    /// <inheritdoc cref="IProjectTemplateService.TemplateExistsAsync(string)"/>
    public async Task<bool> TemplateExistsAsync(string templateName)
    {
        try
        {
            // FirstOrDefaultAsync makes duplicate names still count as existing, since only the
            // first match is taken.
            await _databaseFactory.QuerySingleOrThrowAsync<RpaProjectTemplate>(
                async query => await query.FirstOrDefaultAsync(f => f.Name == templateName)
            );
        }
        catch (ItemNotFoundException)
        {
            return false;
        }

        return true;
    }

    public async Task UpdateAsync(ProjectTemplateModelEdit templateModel)
    {
        await _databaseFactory.RunInTransactionAsync(async database =>
        {
            var template = await database.GetByIdOrThrowAsync<RpaProjectTemplate>(templateModel.Id);
            // Only name, description and access group are copied; type, versions and active
            // version keep their stored values.
            template.Name = templateModel.Name;
            template.Description = templateModel.Description;
            template.AccessGroupId = templateModel.AccessGroupId;

            database.Update(template);

            await database.CommitAsync();
        });
    }

    public async Task<RpaProjectTemplateVersion> UpdateVersionAsync(ProjectTemplateVersionModel templateVersion)
    {
        return await _databaseFactory.RunInTransactionAsync(async database =>
        {
            var templateToUpdate = await database.GetByIdOrThrowAsync<RpaProjectTemplateVersion>(templateVersion.Id);
            // Only FileName and Description change, and the returned entity carries the new values
            // after the commit.
            templateToUpdate.FileName = templateVersion.FileName;
            templateToUpdate.Description = templateVersion.Description;

            await database.CommitAsync();

            return templateToUpdate;
        });
    }

    public async Task SetActiveVersionAsync(long projectTemplateId, long selectedActiveVersionId)
    {
        await _databaseFactory.RunInTransactionAsync(async database =>
        {
            var template = await database.GetByIdOrThrowAsync<RpaProjectTemplate>(projectTemplateId);
            // This is the value DeleteVersionByIdAsync compares against, so the chosen version can
            // no longer be deleted on its own.
            template.ActiveVersionId = selectedActiveVersionId;
            await database.CommitAsync();
        }, null);
    }

    /// <summary>Finds the template version with highest version value.</summary>
    private static RpaProjectTemplateVersion? GetHighestVersion(RpaProjectTemplate template)
    {
        // Compares Version as a NuGet version, as the template list does, so "10" sorts after
        // "9". Returns null when the template has no versions.
        return template.TemplateVersions.MaxBy(v => NuGetVersion.Parse(v.Version));
    }
}
