/*
 * Manages project template versions. It creates them together with their stored file, picks which
 * one is a template's active version, edits, deletes and looks them up, and reads their file
 * content. Creation works in the database context the caller passes in. The other writes each run
 * in a transaction from the database factory and commit there. A version is found by its id, by
 * its file id, or by the pair of template id and version string. File content always goes through
 * the stored entity service.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using GalmeRo.BusinessLogic.Comparers;
using GalmeRo.BusinessLogic.Abstractions.Models.RpaProjectTemplates;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Infrastructure.Exceptions;
using GalmeRo.Common.Models.Entities;



namespace GalmeRo.BusinessLogic.Services;

public class ProjectTemplateVersionService : IProjectTemplateVersionService
{
    private readonly ILogger _logger;
    private readonly IStoredEntityService _storedEntityService;
    private readonly IMasterDatabaseFactory _databaseFactory;

    public ProjectTemplateVersionService(
        IMasterDatabaseFactory databaseFactory,
        ILogger<ProjectTemplateVersionService> logger,
        IStoredEntityService storedEntityService)
    {
        _logger = logger;
        _storedEntityService = storedEntityService;
        _databaseFactory = databaseFactory;
    }

    public async Task<RpaProjectTemplateVersion> CreateAsync(IMasterDataBase context, RpaProjectTemplate template, ProjectTemplateVersionModel templateVersionModel)
    {
        _logger.LogInformation("Start create template version @version for template @templateId",
            new { templateVersionModel.Version, TemplateId = template.Id });

        var version = templateVersionModel.CastToTemplateVersions();
        version.ProjectTemplate = template;

        // The new version becomes active only when the model asks for it. Otherwise the template's
        // current active version is left as it is.
        if (templateVersionModel.IsActive)
        {
            template.ActiveVersion = version;
        }

        // The new version itself is checked, whether or not it becomes the active one.
        ValidateModel(version);

        // The caller's context and the model's file stream are handed on, so the entity and its
        // file are stored together.
        return await _storedEntityService.CreateAsync(context, version, templateVersionModel.FileStream);
    }

    public async Task SetActiveVersionAsync(long projectTemplateId, long selectedActiveVersionId)
    {
        await _databaseFactory.RunInTransactionAsync(async database =>
        {
            var template = await database.GetByIdOrThrowAsync<RpaProjectTemplate>(projectTemplateId);
            // Single throws if the id matches no loaded version or matches more than one, so an
            // unknown version id aborts the transaction.
            var selectedVersion = template.TemplateVersions.Single(p => p.Id == selectedActiveVersionId);

            template.TemplateVersions ??= new List<RpaProjectTemplateVersion>();

            // This compares the id of the current active version, found among the loaded versions,
            // with the selected id. If the active version is not among them, the left side is null
            // and the result is false.
            var isAlreadyActiveVersion = template.TemplateVersions.SingleOrDefault(x => x.Id == template.ActiveVersionId)?.Id ==
                                         selectedVersion.Id;

            if (isAlreadyActiveVersion)
            {
                // Returning before the update and commit means no write is made when nothing
                // changes.
                return;
            }

            // if selected active version wasn't loaded before - add it into collection
            if (!template.TemplateVersions.Contains(selectedVersion, new ProjectTemplateVersionEqualityComparer()))
            {
                template.TemplateVersions.Add(selectedVersion);
            }

            template.ActiveVersion = selectedVersion;

            database.Update(template);
            await database.CommitAsync();
        });
    }

    /// <summary>
    /// Only FileName and Description are copied from the model. Version, file and activation stay
    /// as they are.
    /// </summary>
    public async Task<RpaProjectTemplateVersion> UpdateAsync(ProjectTemplateVersionModel templateVersion)
    {
        return await _databaseFactory.RunInTransactionAsync(async database =>
        {
            var templateToUpdate = await _databaseFactory.GetByIdOrThrowAsync<RpaProjectTemplateVersion>(templateVersion.Id);

            templateToUpdate.FileName = templateVersion.FileName;
            templateToUpdate.Description = templateVersion.Description;

            database.Update(templateToUpdate);
            await database.CommitAsync();

            return templateToUpdate;
        });
    }

    public async Task<bool> DeleteAsync(long templateId, string version)
    {
        return await _databaseFactory.RunInTransactionAsync(async database =>
        {
            // SingleAsync throws when no version or several versions match the template id and
            // version string. That exception propagates, so true is returned only after a
            // successful commit.
            var templateToDelete = await _databaseFactory.QuerySingleAsync<RpaProjectTemplateVersion>(async versions => await versions.SingleAsync(x =>
                    x.ProjectTemplateId == templateId && x.Version == version));

            database.Remove(templateToDelete);
            await database.CommitAsync();

            return true;
        });
    }

    public async Task<bool> DeleteAsync(ICollection<RpaProjectTemplateVersion> versions)
    {
        // All given versions are removed in one commit, so either all of them go or none of them
        // do.
        return await _databaseFactory.RunInTransactionAsync(async database =>
        {
            database.RemoveRange(versions);
            await database.CommitAsync();

            return true;
        });
    }

    public async Task<RpaProjectTemplateVersion?> GetAsync(long templateId, string version)
    {
        try
        {
            var templateVersion = await _databaseFactory.QuerySingleAsync<RpaProjectTemplateVersion>(
                versions => versions.SingleAsync(x => x.ProjectTemplateId == templateId && x.Version == version));

            return templateVersion;
        }
        catch (Exception)
        {
            // Any failure, including no match or more than one match, becomes
            // ItemNotFoundException. The original exception is dropped, and null is never returned
            // from here.
            throw new ItemNotFoundException();
        }
    }

    public async Task<RpaProjectTemplateVersion?> GetActiveVersionAsync(long templateId)
    {
        return await _databaseFactory.QuerySingleAsync<RpaProjectTemplateVersion>(async versions =>
        {
            var template = await _databaseFactory.GetByIdAsync<RpaProjectTemplate>(templateId);
            // The version must belong to the template and carry its ActiveVersionId. When no
            // version matches, SingleAsync throws instead of returning null.
            var activeVersion = await versions.SingleAsync(version => version.ProjectTemplateId == templateId && version.Id == template.ActiveVersionId);

            return activeVersion;
        });
    }

    public async Task<RpaProjectTemplateVersion> GetByIdAsync(long id)
    {
        return await _databaseFactory.GetByIdOrThrowAsync<RpaProjectTemplateVersion>(id);
    }

    public async Task<RpaProjectTemplateVersion?> GetByFileIdAsync(Guid guid)
    {
        return await _databaseFactory.QuerySingleAsync<RpaProjectTemplateVersion>(async versions =>
            await versions.FirstOrDefaultAsync(x => x.FileId == guid));
    }

    /// <summary>
    /// The whole file is buffered in memory and returned as one array. Both streams are disposed
    /// when the method ends.
    /// </summary>
    public async Task<byte[]?> GetFileAsync(long templateId, string version)
    {
        using var ms = new MemoryStream();

        using var fileStr = await GetFileStreamAsync(templateId, version);

        await fileStr.CopyToAsync(ms);

        return ms.ToArray();
    }

    public async Task<Stream?> GetFileStreamAsync(long templateId, string version)
    {
        // Going through GetAsync means a missing version surfaces as ItemNotFoundException.
        var templateVersion = await GetAsync(templateId, version);

        return await _storedEntityService.GetFileAsync(templateVersion);
    }

    public async Task<Stream?> GetFileStreamAsync(RpaProjectTemplateVersion templateVersion)
    {
        return await _storedEntityService.GetFileAsync(templateVersion);
    }

    public async Task<bool> VersionExistsAsync(long templateId, string version)
    {
        // This uses the same template id and version string key as GetAsync and DeleteAsync, but
        // only checks existence and never throws on a miss.
        return await _databaseFactory.HasAnyAsync<RpaProjectTemplateVersion>(p => p.ProjectTemplateId == templateId  && p.Version == version);
    }

    /// <summary>
    /// This only rejects a null entity and checks no field values.
    /// </summary>
    private static void ValidateModel(RpaProjectTemplateVersion version)
    {
        if (version == null)
        {
            throw new ArgumentNullException(nameof(version));
        }
    }
}
