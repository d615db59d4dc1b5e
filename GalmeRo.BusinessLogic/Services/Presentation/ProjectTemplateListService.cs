/*
 * Serves the list, detail, create, update and delete operations for project templates and their
 * numbered versions, doing all database work through the master database factory. Template lists
 * for paging and for streaming share one query built by BuildQuery. The version list is read into
 * memory, its author ids are swapped for user names, and it is then sorted and paged there.
 * Creating a template and uploading an active version each run two transactions in sequence: the
 * first stores the rows and the package file, the second sets the template's active version.
 * Version numbers are parsed and compared as NuGet versions, and a new upload must be strictly
 * higher than every existing version.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Microsoft.IdentityModel.Tokens;
using NuGet.Versioning;
using GalmeRo.BusinessLogic.Abstractions.Models.RpaProjectTemplates;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Exceptions;
using GalmeRo.BusinessLogic.Exceptions.Project;
using GalmeRo.BusinessLogic.Specifications;
using GalmeRo.BusinessLogic.Specifications.ProjectTemplates;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Filters;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Infrastructure.CustomQueries;
using GalmeRo.Common.Infrastructure.Exceptions;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Services.Abstractions;
using GalmeRo.Common.ViewModels;
using GalmeRo.Common.ViewModels.Lists;

namespace GalmeRo.BusinessLogic.Services.Presentation;

/// <summary>
/// Template and version operations; each public method opens its own database scope through the
/// factory instead of sharing one across calls.
/// </summary>
public sealed class ProjectTemplateListService : IProjectTemplateListService
{
   /// <summary>
   /// Every read and write in this class goes through this factory; methods that need two steps,
   /// such as CreateAsync and UploadVersionAsync, call it twice and so commit twice.
   /// </summary>
   private readonly IMasterDatabaseFactory _databaseFactory;
   private readonly IProjectTemplateService _templatesService;
   private readonly IZipService _zipService;
   private readonly IStoredEntityService _storedEntityService;
   private readonly IUsersService _usersService;
   private readonly ILogger<ProjectTemplateListService> _logger;
   private readonly IMapper _mapper;

   public ProjectTemplateListService(
      IMasterDatabaseFactory databaseFactory,
      IProjectTemplateService templatesService,
      IStoredEntityService storedEntityService,
      IZipService zipService,
      IUsersService usersService,
      ILogger<ProjectTemplateListService> logger,
      IMapper mapper
   )
   {
      _databaseFactory = databaseFactory;
      _templatesService = templatesService;
      _storedEntityService = storedEntityService;
      _zipService = zipService;
      _usersService = usersService;
      _logger = logger;
      _mapper = mapper;
   }

   /// <summary>
   /// Counts the full filtered result before paging, so the count is the total across all pages;
   /// with 35 matches, skip 20 and take 10 returns 10 items and a count of 35.
   /// </summary>
   public async Task<ListItemsResult<ProjectTemplateListItem>> ListAsync(ProjectTemplateListFilter filter,
      ListSortingModel[] sorters, int skip, int take)
   {
      return await _databaseFactory.RunCustomQueryAsync<ProjectTemplateCustomQueryResultItem, ListItemsResult<ProjectTemplateListItem>>(
         async queryProvider =>
         {
            var query = BuildQuery(filter, sorters, queryProvider);

            var count = await query.CountAsync();

            return new ListItemsResult<ProjectTemplateListItem>(
               (await query.Skip(skip).Take(take).ToListAsync()).Select(x => new ProjectTemplateListItem(x)).ToList(),
               count);
         });
   }

   /// <summary>
   /// Uses the same filter and ordering as ListAsync but applies no paging, yielding list items as
   /// rows are read.
   /// </summary>
   public IAsyncEnumerable<ProjectTemplateListItem> StreamAsync(
      ProjectTemplateListFilter filter,
      ListSortingModel[] sorters)
   {
      return _databaseFactory.StreamCustomQueryAsync<ProjectTemplateCustomQueryResultItem, ProjectTemplateListItem>(
         queryProvider =>
         {
            var query = BuildQuery(filter, sorters, queryProvider);

            return query.Select(x => new ProjectTemplateListItem(x)).AsAsyncEnumerable();
         });
   }

   /// <summary>
   /// With withoutIncludes set, the query does not request ActiveVersion or TemplateVersions, so
   /// the mapped model is built from the template row alone.
   /// </summary>
   public async Task<ProjectTemplateModelEdit> GetByIdAsync(long templateId, bool withoutIncludes = false)
   {
      var entity = await _databaseFactory.GetByIdOrThrowAsync<RpaProjectTemplate>(
         templateId,
         withoutIncludes
            ? QueryInclude<RpaProjectTemplate>.Empty()
            : QueryInclude<RpaProjectTemplate>.Define(x => x
               .Include(i => i.ActiveVersion)
               .Include(i => i.TemplateVersions)));

      return _mapper.Map<ProjectTemplateModelEdit>(entity);
   }

   /// <summary>
   /// Runs two transactions: the first inserts the template and its first version together with the
   /// uploaded file, the second reloads the committed template and sets its active version.
   /// </summary>
   public async Task<long?> CreateAsync(ProjectTemplateVersionModel templateVersionModel)
   {
      var projectTemplate = await _databaseFactory.RunInTransactionAsync(async database =>
      {
         // The template is inserted before the version is created so that the version can be
         // linked to it in the same unit of work.
         var template = templateVersionModel.CastToTemplate();
         database.Insert(template);
         await CreateVersionAsync(database, template, templateVersionModel);
         await database.CommitAsync();

         return template;
      });

      // The template Id is only known after the first commit, which is why this step reloads it by
      // that Id in a separate transaction.
      var result = await _databaseFactory.RunInTransactionSkipPermissionAsync(async database =>
      {
         var template = await database.GetByIdOrThrowAsync<RpaProjectTemplate>(projectTemplate.Id);

         // First throws if TemplateVersions holds no elements when it is read here.
         template.ActiveVersion = template.TemplateVersions.First(); // new rule nr.1: when creating a new template version 1 must be defined
         await database.CommitAsync();
         return template;
      });

      return result.Id;
   }

   /// <summary>
   /// Changes only the name, description and access group; versions and the active version are left
   /// as they are.
   /// </summary>
   public async Task UpdateAsync(ProjectTemplateModelEdit model)
   {
      await _databaseFactory.RunInTransactionAsync(async database =>
      {
         var template = await database.GetByIdOrThrowAsync<RpaProjectTemplate>(model.Id);

         template.Name = model.Name;
         template.Description = model.Description;
         template.AccessGroupId = model.AccessGroupId;

         await database.CommitAsync();
         _logger.LogInformation("Template successfully updated. ID: {templateId}", template.Id);
      });
   }

   public async Task DeleteByIdAsync(long templateId)
   {
      await _databaseFactory.RunInTransactionAsync(async database =>
      {
         var template = await database.GetByIdOrThrowAsync<RpaProjectTemplate>(templateId);

         database.Remove(template);

         await database.CommitAsync();
         _logger.LogInformation("Template successfully deleted. ID: {templateId}", template.Id);
      });
   }

   /// <summary>
   /// Reads every version of the template into memory, fills in author names, then sorts, counts
   /// and pages the in-memory list, so NuGetVersion.Parse in the default ordering runs in process.
   /// </summary>
   public async Task<ListItemsResult<ProjectTemplateVersionListItem>> ListVersionsAsync(
      ProjectTemplateVersionListFilter filter, ListSortingModel[] sorters, int skip, int take)
   {
      return await _databaseFactory.QueryAsync<RpaProjectTemplateVersion, ListItemsResult<ProjectTemplateVersionListItem>>(async query =>
      {
         // Maps the stored CreatedBy value to a display name; it is loaded once per call and used
         // for every row below.
         var userDictionary = await _usersService.GetUserNamesByIdsDictionary();
         var projectTemplate = await _databaseFactory.GetByIdAsync<RpaProjectTemplate>(filter.TemplateId);
         // Copied to a local so the projection compares each version Id against a plain value.
         long? activeVersionId = projectTemplate.ActiveVersionId;

         var list = query
            .Where(w => w.ProjectTemplateId == filter.TemplateId)
            .Select(version => new ProjectTemplateVersionViewModelTable
            {
               Id = version.Id,
               Version = version.Version,
               Description = version.Description,
               FileName = version.FileName,
               CreatedOn = version.CreatedOn,
               CreatedBy = version.CreatedBy,
               IsActive = version.Id == activeVersionId
            })
            .ToList();

         // Authors that are empty or have no entry in the dictionary are shown as an empty string
         // rather than as the raw stored value.
         foreach (var item in list)
         {
            item.CreatedBy = !string.IsNullOrEmpty(item.CreatedBy) && userDictionary.TryGetValue(item.CreatedBy, out var name)
               ? name
               : string.Empty;
         }
         
         var filteredQuery = list.AsQueryable();

         if (sorters == null || sorters.Length == 0)
         {
            // The default ordering puts versions newest first. Version is compared as a NuGet
            // version here, so "1.10.0" is listed before "1.9.0".
            filteredQuery = filteredQuery
               .OrderByDescending(x => NuGetVersion.Parse(x.Version));
         }
         else
         {
            // Client sort keys are translated through MapVersionsSortingField; keys it does not
            // know are passed on unchanged.
            filteredQuery = filteredQuery.OrderBy(sorters.ToOrdering(MapVersionsSortingField));
         }

         // Counted after sorting but before Skip and Take, so it is the total number of versions
         // of the template.
         var totalCount = filteredQuery.Count();

         return new ListItemsResult<ProjectTemplateVersionListItem>(
            filteredQuery
               .Skip(skip)
               .Take(take)
               .ToList()
               .Select(x => new ProjectTemplateVersionListItem(x))
               .ToList(),
            totalCount);
      });
   }

   /// <summary>
   /// When readEntries is false, PackageEntries is set to an empty list and the package file is not
   /// opened at all.
   /// </summary>
   public async Task<ProjectTemplateVersionModel> GetVersionByIdAsync(long versionId, bool readEntries,
      CancellationToken cancellationToken)
   {
      var version = await _databaseFactory.GetByIdOrThrowAsync<RpaProjectTemplateVersion>(versionId);

      var versionModel = _mapper.Map<ProjectTemplateVersionModel>(version);

      versionModel.PackageEntries = readEntries
         ? await ReadPackageEntries(version.ProjectTemplateId, version.Version, cancellationToken)
         : [];

      // IsActive is derived by comparing the template's ActiveVersionId with the requested id.
      versionModel.IsActive = version.ProjectTemplate.ActiveVersionId == versionId;

      return versionModel;
   }

   /// <summary>
   /// The query only matches the version whose Id equals its template's ActiveVersionId, so
   /// IsActive can be set to true without another check; FirstAsync throws when no row matches.
   /// </summary>
   public async Task<ProjectTemplateVersionModel> GetActiveVersionByProjectIdAsync(long templateId)
   {
      var version = await _databaseFactory.QuerySingleAsync<RpaProjectTemplateVersion>(async q =>
         await q.FirstAsync(x => x.ProjectTemplateId == templateId && x.ProjectTemplate.ActiveVersionId == x.Id));

      var model = _mapper.Map<ProjectTemplateVersionModel>(version); 
      model.IsActive = true;

      return model;
   }

   /// <summary>
   /// Proposes the next version number without writing anything: it takes the highest existing
   /// version by NuGet comparison and raises the minor part. For example, versions 1.2.0, 1.9.3 and
   /// 1.10.0 give 1.10.0 as the maximum and 1.11.0 as the proposal.
   /// </summary>
   public async Task<ProjectTemplateVersionModelNew> CreateVersionAsync(long templateId)
   {
      var template = await _databaseFactory.GetByIdOrThrowAsync<RpaProjectTemplate>(
         templateId,
         QueryInclude<RpaProjectTemplate>.Define(x => x
            .Include(r => r.TemplateVersions)
            .Include(r => r.AccessGroup))
      );

      var maxVersion = template.TemplateVersions.MaxBy(v => NuGetVersion.Parse(v.Version));

      if (maxVersion is null)
      {
         // A template with no versions has no number to increment, so this is reported as not
         // found.
         throw new ItemNotFoundException($"Could not find any version for the template with Id: {templateId}");
      }

      var version = NuGetVersion.Parse(maxVersion.Version);
      // Major is kept, minor is increased by one and patch is reset to zero; for 2.4.7 the result
      // is 2.5.0.
      var newVersion = new NuGetVersion(version.Major, version.Minor + 1, 0);

      return new ProjectTemplateVersionModelNew
      {
         TemplateId = templateId,
         Version = newVersion,
         AccessGroupId = template.AccessGroupId
      };
   }

   /// <summary>
   /// Stores a new version and its file, optionally marks it active in a second transaction, and
   /// returns the new version's details.
   /// </summary>
   public async Task<ProjectTemplateVersionUpdateResult> UploadVersionAsync(ProjectTemplateVersionModel versionModel)
   {
      var createdVersion = await _databaseFactory.RunInTransactionAsync(async database =>
      {
         var template = await database.FindOrThrowAsync<RpaProjectTemplate>(
            p => p.Id == versionModel.TemplateId,
            QueryInclude<RpaProjectTemplate>.Define(x => x
               .Include(r => r.TemplateVersions)));

         var maxVersion = template.TemplateVersions.MaxBy(v => NuGetVersion.Parse(v.Version));
         var newVersion = NuGetVersion.Parse(versionModel.Version);

         // The comparison is strict, so an equal number is rejected as well: with a maximum of
         // 2.1.0, uploading 2.1.0 throws and 2.1.1 is accepted.
         if (NuGetVersion.Parse(versionModel.Version) <= NuGetVersion.Parse(maxVersion!.Version))
         {
            throw new VersionMustBeHigherException(newVersion);
         }
         
         // The private overload links the version to the loaded template and stores the entity and
         // file through the caller's database context; the commit on the next line persists both.
         var templateVersion = await CreateVersionAsync(database, template, versionModel);
        
         await database.CommitAsync();
         _logger.LogInformation(
            "Template version successfully created. ID: {templateId} VersionId: {versionId}",
            template.Id, templateVersion.Id);

         return templateVersion;
      });

      // Activation runs only after the version has been committed, because it needs the Id
      // assigned to the new version.
      if (versionModel.IsActive)
      {
         await _databaseFactory.RunInTransactionAsync(async database =>
         {
            var projectTemplate = await database.GetByIdOrThrowAsync<RpaProjectTemplate>(versionModel.TemplateId);
            projectTemplate.ActiveVersionId = createdVersion.Id;

            await database.CommitAsync();
         });
      }

      // createdVersion.ProjectTemplate was assigned in the private CreateVersionAsync, so the
      // template name is available here without another query.
      return new ProjectTemplateVersionUpdateResult(true)
      {
         Id = createdVersion.Id,
         Version = createdVersion.Version,
         TemplateId = createdVersion.ProjectTemplate.Id,
         TemplateName = createdVersion.ProjectTemplate.Name
      };
   }

   /// <summary>
   /// The filter requires the version to belong to the given template and not be deleted, so a
   /// version id from another template does not match.
   /// </summary>
   public async Task<ProjectTemplateVersionUpdateResult> SetActiveVersionAsync(long templateId, long versionId)
   {
      return await _databaseFactory.RunInTransactionAsync(async database =>
      {
         var templateVersion = await database.FindOrThrowAsync<RpaProjectTemplateVersion>(
            p => p.Id == versionId && p.ProjectTemplateId == templateId && !p.IsDeleted,
            QueryInclude<RpaProjectTemplateVersion>.Define(x => x
               .Include(r => r.ProjectTemplate)));

         // Sets the navigation rather than the id; the template's ActiveVersionId follows from it
         // when the change is committed.
         templateVersion.ProjectTemplate.ActiveVersion = templateVersion;

         await database.CommitAsync();
         _logger.LogInformation(
            "The version has been successfully assigned as active. TemplateID: {templateId} VersionId: {versionId}",
            templateVersion.ProjectTemplateId, templateVersion.Id);

         return new ProjectTemplateVersionUpdateResult(true)
         {
            Id = templateVersion.Id,
            Version = templateVersion.Version,
            TemplateId = templateVersion.ProjectTemplate.Id,
            TemplateName = templateVersion.ProjectTemplate.Name
         };
      });
   }

   /// <summary>
   /// Updates only FileName and Description; the version number and the active flag are not changed
   /// here.
   /// </summary>
   public async Task<ProjectTemplateVersionUpdateResult> UpdateVersionAsync(ProjectTemplateVersionModel model)
   {
      return await _databaseFactory.RunInTransactionAsync(async database =>
      {
         var templateVersion = await database.GetByIdOrThrowAsync<RpaProjectTemplateVersion>(model.Id);

         templateVersion.FileName = model.FileName;
         templateVersion.Description = model.Description;

         await database.CommitAsync();
         _logger.LogInformation(
            "The version has been successfully updated. TemplateID: {tamplateId} VersionId: {versionId}",
            templateVersion.ProjectTemplateId, templateVersion.Id);
         return new ProjectTemplateVersionUpdateResult(true)
         {
            Id = templateVersion.Id,
            Version = templateVersion.Version,
            TemplateId = templateVersion.ProjectTemplate.Id,
            TemplateName = templateVersion.ProjectTemplate.Name
         };
      });
   }

   public async Task<ProjectTemplateVersionUpdateResult> DeleteVersionByIdAsync(long versionId)
   {
      return await _databaseFactory.RunInTransactionAsync(async database =>
      {
         var templateVersion = await database.GetByIdOrThrowAsync<RpaProjectTemplateVersion>(versionId);

         // The active version cannot be removed; another version has to be made active first.
         if (templateVersion.ProjectTemplate.ActiveVersionId == versionId)
         {
            throw new ActiveVersionDeleteException(templateVersion.ProjectTemplateId);
         }

         database.Remove(templateVersion);
         await database.CommitAsync();

         _logger.LogInformation(
            "Template version successfully deleted. TemplateID: {templateId} VersionId: {versionId}",
            templateVersion.ProjectTemplateId, templateVersion.Id);
         // The result is built from the entity loaded before removal, so it still carries the
         // deleted version's number and its template's name.
         return new ProjectTemplateVersionUpdateResult(true)
         {
            Id = templateVersion.Id,
            Version = templateVersion.Version,
            TemplateId = templateVersion.ProjectTemplate.Id,
            TemplateName = templateVersion.ProjectTemplate.Name
         };
      });
   }

   /// <summary>
   /// Opens the stored package for the template id and version string, detects its archive type
   /// from the stream, and returns the entry names read from the archive; both the stream and the
   /// reader are disposed when the method ends.
   /// </summary>
   private async Task<List<string>> ReadPackageEntries(long projectId, string version,
      CancellationToken cancellationToken)
   {
      using var fs = await _templatesService.GetFileAsync(projectId, version);
      var archiveType = _zipService.GetArchiveType(fs);
      using var archiveReader = _zipService.GetArchiveReader(fs, false, archiveType, cancellationToken);

      return await archiveReader.AllEntriesAsync();
   }

   /// <summary>
   /// Builds the version entity from the model and attaches it to the template, so the template key
   /// is set when the caller commits; the entity and the uploaded file stream are handed to the
   /// stored entity service using the caller's context, and committing is left to the caller.
   /// </summary>
   private async Task<RpaProjectTemplateVersion> CreateVersionAsync(
      IMasterDataBase context,
      RpaProjectTemplate template,
      ProjectTemplateVersionModel templateVersionModel)
   {
      var entity = templateVersionModel.CastToTemplateVersions();
      entity.ProjectTemplate = template;

      return await _storedEntityService.CreateAsync(context, entity, templateVersionModel.FileStream);
   }

   /// <summary>
   /// Applies filters in two stages, first an optional text filter built from the filter model and
   /// then the filter's own expression, and finally an ordering.
   /// </summary>
   private IQueryable<ProjectTemplateCustomQueryResultItem> BuildQuery(ProjectTemplateListFilter filter,
      ListSortingModel[] sorters, ICustomDataQueryProvider<ProjectTemplateCustomQueryResultItem> queryProvider)
   {
      var query = queryProvider.Query();

      var customFilterString = ProjectTemplateListExpressionTextBuilder.GetCustomFilterString(filter);

      if (!string.IsNullOrEmpty(customFilterString))
      {
         query = query.Where(customFilterString);
      }

      // Changes the filter object passed in and must run before ToExpression, so that the
      // expression built on the next line includes the access group taken from the global filter.
      filter.UpdateAccessGroupFastFilterFromGlobalFilter();

      query = query.Where(filter.ToExpression());

      if (sorters == null || sorters.Length == 0)
      {
         // Without sorters the list is ordered by Id, which gives Skip and Take a fixed order
         // across pages.
         query = query.OrderBy(x => x.Id);
      }
      else
      {
         query = query.OrderBy(sorters.ToOrdering(MapSortingField));
      }

      return query;
   }

   /// <summary>
   /// Maps client sort keys to property names of the query result, so "author" sorts by AuthorName
   /// and "actualVersion" by ActiveVersionNum; keys not in the table are returned unchanged.
   /// </summary>
   private string MapSortingField(string field)
   {
      return new Dictionary<string, string>
      {
         { "name", nameof(ProjectTemplateListItem.Name) },
         { "description", nameof(ProjectTemplateListItem.Description) },
         { "author", nameof(ProjectTemplateCustomQueryResultItem.AuthorName) },
         { "actualVersion", nameof(ProjectTemplateCustomQueryResultItem.ActiveVersionNum) },
         { "accessGroup", nameof(ProjectTemplateCustomQueryResultItem.AccessGroupName) }
      }.GetValueOrDefault(field) ?? field;
   }

   /// <summary>
   /// Maps client sort keys for the version list, with "activeVersion" sorting by Version; a null
   /// or empty key, or one missing from the table, is returned as given.
   /// </summary>
   private string MapVersionsSortingField(string field)
   {
      var sortingMapping = new Dictionary<string, string>
      {
         { "activeVersion", nameof(ProjectTemplateVersionListItem.Version) },
         { "description", nameof(ProjectTemplateVersionListItem.Description) },
         { "fileName", nameof(ProjectTemplateVersionListItem.FileName)},
         { "createdOn", nameof(ProjectTemplateVersionListItem.CreatedOn) },
         { "createdBy", nameof(ProjectTemplateVersionListItem.CreatedBy) },
      };

      return string.IsNullOrEmpty(field) || !sortingMapping.TryGetValue(field, out var result)
         ? field
         : result;
   }
}
