/*
 * Manages RPA projects and their versions: paged and streamed project lists, single lookups,
 * creating, editing and deleting projects, and uploading, activating, editing and deleting
 * versions. `ListAsync` and `StreamAsync` share `BuildQuery`, which applies the text filter, then
 * the user-dependent filter expression, then ordering. Project creation and version upload both go
 * through the private `CreateVersionAsync` helper, which hands the package stream to
 * `_storedEntityService`. Setting the active version then runs as a second, separate database
 * callback after the first one commits. Both delete paths look up dependent work definitions
 * before opening their transaction and refuse with `ReferencesFoundException` when any exist.
 * Version numbers are stored as strings and compared by parsing them with `NuGetVersion`.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using NuGet.Versioning;
using GalmeRo.BusinessLogic.Abstractions.Models.RpaProjects;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Exceptions;
using GalmeRo.BusinessLogic.Exceptions.Project;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Filters;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Infrastructure.CustomQueries;
using GalmeRo.Common.Infrastructure.Exceptions;
using GalmeRo.Common.Models;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Services.Abstractions;
using GalmeRo.Common.ViewModels;
using GalmeRo.Common.ViewModels.Lists;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using Microsoft.Extensions.Logging;
using System.Runtime.CompilerServices;
using GalmeRo.BusinessLogic.Specifications;
using GalmeRo.BusinessLogic.Specifications.Projects;
using GalmeRo.Common.Models.CustomQueryModels;

namespace GalmeRo.BusinessLogic.Services.Presentation
{
    public sealed class ProjectListService(
        IMasterDatabaseFactory databaseFactory,
        IProjectService projectsService,
        IWorkDefinitionListService workDefinitionListService,
        IStoredEntityService storedEntityService,
        IZipService zipService,
        IUsersService usersService,
        IAuditHelperService auditHelperService,
        Common.Identity.IMasterUser user,
        ILogger<IProjectListService> logger,
        IMapper mapper)
        : IProjectListService
    {
        /// <summary>
        /// The primary constructor parameters are copied into readonly fields. `_user` is what
        /// `BuildQuery` passes to the filter expression, so list results depend on the calling
        /// user.
        /// </summary>
        private readonly IMasterDatabaseFactory _databaseFactory = databaseFactory;
        private readonly IProjectService _projectsService = projectsService;
        private readonly IWorkDefinitionListService _workDefinitionListService = workDefinitionListService;
        private readonly IZipService _zipService = zipService;
        private readonly IStoredEntityService _storedEntityService = storedEntityService;
        private readonly IUsersService _usersService = usersService;
        private readonly IAuditHelperService _auditHelperService = auditHelperService;
        private readonly Common.Identity.IMasterUser _user = user;
        private readonly ILogger<IProjectListService> _logger = logger;
        private readonly IMapper _mapper = mapper;

        #region Project
        /// <summary>
        /// The filtered, ordered query is counted before `Skip`/`Take`, so `totalCount` is the full
        /// match count rather than the page size. For example, 45 matches with skip 40 and take 20
        /// give 5 items and a `totalCount` of 45. `ProjectListItem` is built only after
        /// `ToListAsync` returns.
        /// </summary>
        public async Task<ListItemsResult<ProjectListItem>> ListAsync(ProjectListFilter filter, ListSortingModel[] sorters, int skip, int take)
            => await _databaseFactory.RunCustomQueryAsync<ProjectCustomQueryResultItem, ListItemsResult<ProjectListItem>>(async queryProvider =>
            {
                var query = BuildQuery(filter, sorters, queryProvider);
                var totalCount = await query.CountAsync();
                var items = (await query.Skip(skip).Take(take).ToListAsync()).Select(x => new ProjectListItem(x)).ToList();
                return new ListItemsResult<ProjectListItem>(items, totalCount);
            });

        /// <summary>
        /// Uses the same filter and ordering as `ListAsync`, but with no count and no paging. Rows
        /// are produced as the caller enumerates the async sequence.
        /// </summary>
        public IAsyncEnumerable<ProjectListItem> StreamAsync(ProjectListFilter filter, ListSortingModel[] sorters)
            => _databaseFactory.StreamCustomQueryAsync<ProjectCustomQueryResultItem, ProjectListItem>(queryProvider =>
                BuildQuery(filter, sorters, queryProvider)
                    .Select(x => new ProjectListItem(x))
                    .AsAsyncEnumerable());

        /// <summary>
        /// When `withoutIncludes` is true, the empty include set is used and the dependent work
        /// definition lookup is skipped. Otherwise the default includes are loaded and
        /// `DependentWorkDefinitions` is filled from the work definition list service.
        /// </summary>
        public async Task<ProjectModelEdit> GetByIdAsync(long projectId, bool withoutIncludes = false)
        {
            RpaProject project = await _databaseFactory.GetByIdOrThrowAsync<RpaProject>(projectId,
                withoutIncludes ? QueryInclude<RpaProject>.Empty() : QueryInclude<RpaProject>.Default());

            var editModel = _mapper.Map<ProjectModelEdit>(project);

            if (withoutIncludes)
            {
                return editModel;
            }

            // This costs an extra call into `_workDefinitionListService`, filtered by this
            // project's id and unpaged.
            editModel.DependentWorkDefinitions = await ListDependentWorkDefinitions(projectId);

            return editModel;
        }

        /// <summary>
        /// Runs two database callbacks in sequence. The first builds the project, applies access
        /// settings, stores the first version with its file and returns the project id. The second
        /// reloads the project and makes that version the active one.
        /// </summary>
        public async Task<long?> CreateAsync(ProjectModelNew model)
        {
            var projectId = await _databaseFactory.RunInTransactionAsync(async database =>
            {
                // The new-project model is treated as a `ProjectVersionModel`, so the same object
                // supplies both the project fields (through `CastToProject`) and the first
                // version's fields in `CreateVersionAsync`.
                RpaProject project = ((ProjectVersionModel)model).CastToProject();
                project.SetAccess(model.IsPrivate, model.AccessGroupId);

                RpaProjectVersion projectVersion = await CreateVersionAsync(database, project, model);
                // The log line reads `project.Id` and `projectVersion.Id` only after this commit.
                await database.CommitAsync();

                _logger.LogInformation("Project successfully created. ID: {projectId} VersionId: {versionId}",
                    project.Id, projectVersion.Id);

                return (long?)project.Id;
            });

            // `projectId!.Value` relies on the first callback always returning `project.Id` as a
            // non-null value.
            return await _databaseFactory.RunInTransactionSkipPermissionAsync(async database =>
            {
                var project = await database.GetByIdOrThrowAsync<RpaProject>(projectId!.Value);

                // `First()` takes the single version created in the first callback. It would throw
                // if `ProjectVersions` came back empty.
                project.ActiveVersion = project.ProjectVersions.First();

                await database.CommitAsync();

                return (long?)project.Id;
            });
        }

        /// <summary>
        /// Only the name, description and access settings are changed. Versions and the active
        /// version are left untouched.
        /// </summary>
        public async Task UpdateAsync(ProjectModelEdit projectModel)
        {
            await _databaseFactory.RunInTransactionAsync(async database =>
            {
                RpaProject project = await database.GetByIdOrThrowAsync<RpaProject>(projectModel.Id);

                project.Name = projectModel.Name;
                project.Description = projectModel.Description;
                project.SetAccess(projectModel.IsPrivate, projectModel.AccessGroupId);
                await database.CommitAsync();

                _logger.LogInformation("Project successfully updated. ID: {projectId}", project.Id);
            });
        }

        public async Task DeleteByIdAsync(long projectId)
        {
            // Checked before any transaction opens. Any work definition whose project fast filter
            // matches blocks the delete, and the exception carries an id-to-name map of the
            // blockers.
            List<WorkDefinitionListItem> dependentWorkDefinitions = await ListDependentWorkDefinitions(projectId);

            if (dependentWorkDefinitions.Count > 0)
            {
                throw new ReferencesFoundException(ReferenceType.Project,
                    dependentWorkDefinitions.ToDictionary(k => k.Id, v => v.Name));
            }

            await _databaseFactory.RunInTransactionAsync(async database =>
            {
                RpaProject project = await database.GetByIdOrThrowAsync<RpaProject>(projectId);

                // The versions are copied to a list before the project is removed, so the file
                // loop below walks a fixed set taken while the project was still tracked.
                List<RpaProjectVersion> projectVersions = project.ProjectVersions.ToList();

                database.Remove(project);
                await database.CommitAsync();

                // Delete stored files in external storage
                foreach (RpaProjectVersion projectVersion in projectVersions)
                {
                    // Stored files are deleted only after the removal commit succeeds.
                    await _storedEntityService.DeleteFileAsync(projectVersion);
                }

                // Files kept in the database are cleared only when the versions are saved again.
                await database.CommitAsync();

                // The audit record names the "Projects" area and the removed project's id, and is
                // written after both commits.
                await _auditHelperService.AddAuditRecord(LoggableAction.Delete, "Projects", project.Id, "Project was deleted successfully");

                _logger.LogInformation("Project successfully deleted. ID: {projectId}", project.Id);
            });
        }
        #endregion

        #region ProjectVersion

        /// <summary>
        /// All versions of the project are loaded into memory, creator ids are turned into user
        /// names, and sorting and paging are then done over the in-memory list. This lets version
        /// strings be ordered semantically: "1.10.0" sorts above "1.9.0", whereas plain string
        /// order would put it below.
        /// </summary>
        public async Task<ListItemsResult<ProjectVersionListItem>> ListVersionsAsync(ProjectVersionListFilter filter, ListSortingModel[] sorters, int skip, int take)
        {
            return await _databaseFactory.QueryAsync<RpaProjectVersion, ListItemsResult<ProjectVersionListItem>>(async query =>
            {
                // The full user id-to-name map is fetched once per call and reused for every row.
                var getUsersMap = await _usersService.GetUserNamesByIdsDictionary();
                var project = await _databaseFactory.GetByIdAsync<RpaProject>(filter.ProjectId);
                var activeVersionId = project.ActiveVersionId;

                var queryVersions = query.Where(w => w.ProjectId == filter.ProjectId);

                // `IsActive` compares against the active id read once above. The cast to `long?`
                // matches the nullable `ActiveVersionId`, so a project with no active version
                // flags no row.
                var versions = await queryVersions
                    .Select(version => new ProjectVersionViewModelTable()
                    {
                        Id = version.Id,
                        Version = version.Version,
                        Description = version.Description,
                        EntryPoint = version.EntryPoint,
                        CreatedOn = version.CreatedOn,
                        CreatedBy = version.CreatedBy,
                        IsActive = (long?)version.Id == activeVersionId
                    }
                    ).ToListAsync();

                foreach (var pair in versions)
                {
                    // A known user id is replaced by that user's name. Empty, null or unknown ids
                    // all become an empty string, so a row created by id "42" with no entry in the
                    // map shows no creator.
                    pair.CreatedBy = !string.IsNullOrEmpty(pair.CreatedBy) ? getUsersMap.TryGetValue(pair.CreatedBy, out var createdBy) ? createdBy : string.Empty : string.Empty;
                }

                var items = versions.AsQueryable();
                // With no sorters, the default is newest version first by semantic version.
                if (sorters == null || sorters.Length == 0)
                {
                    items = items.OrderByDescending(p => NuGetVersion.Parse(p.Version));
                }
                else if (sorters.Length == 1 && sorters[0].Field == "version")
                {
                    // A single sorter on "version" honours its direction but still compares parsed
                    // versions, so ascending gives 1.9.0 before 1.10.0.
                    items = sorters[0].Dir == SortType.Asc
                        ? items.OrderBy(p => NuGetVersion.Parse(p.Version))
                        : items.OrderByDescending(p => NuGetVersion.Parse(p.Version));
                }
                else
                {
                    // Any other sorter set goes through `MapVersionsSortingField` and
                    // `ToOrdering`. A "version" sorter combined with other sorters takes this path
                    // and is not parsed as a semantic version.
                    items = items.OrderBy(sorters.ToOrdering(MapVersionsSortingField));
                }

                // The count is taken before paging and covers every version of the project, since
                // no other filter is applied.
                var totalCount = items.Count();

                return new ListItemsResult<ProjectVersionListItem>(
                    items.Skip(skip).Take(take).ToList().Select(x => new ProjectVersionListItem(x)).ToList(),
                    totalCount);
            });
        }

        /// <summary>
        /// When `readEntries` is true, the package file is opened and its archive entry names are
        /// listed; otherwise `PackageEntries` is an empty list. `IsActive` is derived by comparing
        /// the project's active id with the requested id.
        /// </summary>
        public async Task<ProjectVersionModel> GetVersionByIdAsync(long versionId, bool readEntries, CancellationToken cancellationToken)
        {
            var version = await _databaseFactory.GetByIdOrThrowAsync<RpaProjectVersion>(versionId);
            var versionModel = _mapper.Map<ProjectVersionModel>(version);
            // The package is located by project id and version string, not by the version's own
            // id.
            versionModel.PackageEntries = readEntries ? await ReadPackageEntries(version.ProjectId, version.Version, cancellationToken) : [];
            versionModel.IsActive = version.Project.ActiveVersionId == versionId;

            return versionModel;
        }

        /// <summary>
        /// Matches only the version that its own project points to as active. EF Core's
        /// `FirstAsync` throws when no row matches, which happens when the project has no active
        /// version.
        /// </summary>
        public async Task<ProjectVersionModel> GetActiveVersionByProjectIdAsync(long projectId)
        {
            var entity = await _databaseFactory.QuerySingleAsync<RpaProjectVersion>(
                    async q => await q.FirstAsync(x => x.ProjectId == projectId && x.Project.ActiveVersionId == x.Id));

            var model = _mapper.Map<ProjectVersionModel>(entity);
            // Set directly, because the query filter above guarantees the version is the active
            // one.
            model.IsActive = true;

            return model;
        }

        /// <summary>
        /// Builds an unsaved new-version model prefilled with the next minor version after the
        /// highest existing one. The highest is chosen by semantic order, not creation order. For
        /// example, versions 1.2.0 and 2.3.7 propose 2.4.0, with the patch reset to 0.
        /// </summary>
        public async Task<ProjectVersionModelNew> CreateVersionAsync(long projectId)
        {
            var project = await _databaseFactory.GetByIdOrThrowAsync(projectId,
                QueryInclude<RpaProject>.Define(x => x.Include(r => r.ProjectVersions).Include(r => r.AccessGroup)));

            var latestVersion = project.ProjectVersions.MaxBy(v => NuGetVersion.Parse(v.Version));

            if (latestVersion == null)
            {
                // A project with no versions cannot get a proposal, because there is nothing to
                // increment.
                throw new ItemNotFoundException($"Could not find any version for the project with Id: {projectId}");
            }

            var current = NuGetVersion.Parse(latestVersion.Version);
            var proposed = new NuGetVersion(current.Major, current.Minor + 1, 0);

            return new ProjectVersionModelNew
            {
                ProjectId = projectId,
                // Always provide the incremented version as a non-nullable UI field
                Version = proposed,
                // required to be set in the editor gui for ACL
                AccessGroupId = project.AccessGroupId
            };
        }

        /// <summary>
        /// The uploaded version must be strictly higher than the project's current highest version.
        /// The new version is stored and committed first; the active version is switched afterwards
        /// only when `IsActive` is set.
        /// </summary>
        public async Task<ProjectVersionUpdateResult> UploadVersionAsync(ProjectVersionModel versionModel)
        {
            var createdVersion = await _databaseFactory.RunInTransactionAsync(async database =>
            {
                var project = await database.FindOrThrowAsync<RpaProject>(p => p.Id == versionModel.ProjectId,
                    QueryInclude<RpaProject>.Define(x => x.Include(r => r.ProjectVersions)));

                var latestVersion = project.ProjectVersions.MaxBy(v => NuGetVersion.Parse(v.Version));
                var modelVersion = NuGetVersion.Parse(versionModel.Version);

                // `NuGetVersion` comparison is semantic, and a prerelease ranks below its release.
                // With a highest version of 1.4.0, both 1.4.0 and 1.3.9 are rejected, 1.5.0-beta
                // is accepted, and 2.0.0-beta is lower than 2.0.0.
                if (modelVersion <= NuGetVersion.Parse(latestVersion.Version))
                {
                    throw new VersionMustBeHigherException(modelVersion);
                }

                var projectVersion = await CreateVersionAsync(database, project, versionModel);
                await database.CommitAsync();

                _logger.LogInformation("Project version successfully created. ID: {projectId} VersionId: {versionId}",
                    project.Id, projectVersion.Id);

                return projectVersion;
            });

            // Activation runs in its own callback after the version commit, so the new version
            // already exists when this step runs.
            if (versionModel.IsActive)
            {
                await _databaseFactory.RunInTransactionAsync(async database =>
                {
                    var project = await database.GetByIdOrThrowAsync<RpaProject>(versionModel.ProjectId);
                    project.ActiveVersionId = createdVersion.Id;
                    await database.CommitAsync();
                });
            }

            // The result reads the project through `createdVersion.Project`, which is the entity
            // the helper attached when building the version.
            return new ProjectVersionUpdateResult(isSuccess: true)
            {
                Id = createdVersion.Id,
                Version = createdVersion.Version,
                ProjectId = createdVersion.Project.Id,
                ProjectName = createdVersion.Project.Name,
            };
        }

        /// <summary>
        /// The lookup requires the version id, the owning project id and a not-deleted flag to all
        /// match. A version belonging to another project, or a soft-deleted one, therefore fails in
        /// `FindOrThrowAsync` instead of being activated.
        /// </summary>
        public async Task<ProjectVersionUpdateResult> SetActiveVersionAsync(long projectId, long versionId)
        {
            return await _databaseFactory.RunInTransactionAsync(async database =>
            {
                var projectVersion = await database.FindOrThrowAsync<RpaProjectVersion>(p => p.Id == versionId && p.ProjectId == projectId && !p.IsDeleted,
                    QueryInclude<RpaProjectVersion>.Define(x => x.Include(r => r.Project)));
                projectVersion.Project.ActiveVersion = projectVersion;
                await database.CommitAsync();

                _logger.LogInformation("The version has been successfully assigned as active. ProjectID: {projectId} VersionId: {versionId}",
                    projectVersion.Project.Id, projectVersion.Id);

                return new ProjectVersionUpdateResult(isSuccess: true)
                {
                    Id = projectVersion.Id,
                    Version = projectVersion.Version,
                    ProjectId = projectVersion.Project.Id,
                    ProjectName = projectVersion.Project.Name,
                };
            });
        }

        /// <summary>
        /// Only the entry point and description change. The version number, the stored file and the
        /// active flag are left as they are.
        /// </summary>
        public async Task<ProjectVersionUpdateResult> UpdateVersionAsync(ProjectVersionModel model)
        {
            return await _databaseFactory.RunInTransactionAsync(async database =>
            {
                var projectVersion = await database.GetByIdOrThrowAsync<RpaProjectVersion>(model.Id);

                projectVersion.EntryPoint = model.EntryPoint;
                projectVersion.Description = model.Description;

                await database.CommitAsync();

                _logger.LogInformation("The version has been successfully updated. ProjectID: {projectId} VersionId: {versionId}",
                    projectVersion.Project.Id, projectVersion.Id);

                return new ProjectVersionUpdateResult(isSuccess: true)
                {
                    Id = projectVersion.Id,
                    Version = projectVersion.Version,
                    ProjectId = projectVersion.Project.Id,
                    ProjectName = projectVersion.Project.Name,
                };
            });
        }

        /// <summary>
        /// The dependency check looks for work definitions that point directly at this version,
        /// ignoring soft-deleted ones. The active version cannot be removed, so another version has
        /// to be activated through `SetActiveVersionAsync` first. Unlike `DeleteByIdAsync`, this
        /// path neither deletes stored files nor writes an audit record.
        /// </summary>
        public async Task<ProjectVersionUpdateResult> DeleteVersionByIdAsync(long versionId)
        {
            Dictionary<long, string> dependentWorkDefinitions = await ListVersionDependentWorkDefinitions(versionId);

            if (dependentWorkDefinitions.Count > 0)
            {
                // `ReferenceType.Project` is reported for version references as well.
                throw new ReferencesFoundException(ReferenceType.Project, dependentWorkDefinitions);
            }

            return await _databaseFactory.RunInTransactionAsync(async database =>
            {
                var projectVersion = await database.GetByIdOrThrowAsync<RpaProjectVersion>(versionId);

                // Checked inside the transaction, after loading the version, so the comparison
                // uses the project's current active id.
                if (projectVersion.Project.ActiveVersionId == versionId)
                {
                    throw new ActiveVersionDeleteException(projectVersion.Project.Id);
                }

                database.Remove(projectVersion);
                await database.CommitAsync();

                _logger.LogInformation("Project version successfully deleted. ProjectID: {projectId} VersionId: {versionId}",
                    projectVersion.Project.Id, projectVersion.Id);

                return new ProjectVersionUpdateResult(isSuccess: true)
                {
                    Id = projectVersion.Id,
                    Version = projectVersion.Version,
                    ProjectId = projectVersion.Project.Id,
                    ProjectName = projectVersion.Project.Name,
                };
            });
        }

        #endregion

        /// <summary>
        /// Opens the package stream for the given project and version, detects its archive type,
        /// and opens a reader of that type. The reader and the stream are both disposed when the
        /// method returns.
        /// </summary>
        private async Task<List<string>> ReadPackageEntries(long projectId, string? version, CancellationToken cancellationToken)
        {
            using var fs = await _projectsService.GetFileAsync(projectId, version);

            var type = _zipService.GetArchiveType(fs);
            using var archiveReader = _zipService.GetArchiveReader(fs, false, type, cancellationToken);

            return await archiveReader.AllEntriesAsync();
        }

        /// <summary>
        /// Builds the version entity and hands it, together with the uploaded stream, to
        /// `_storedEntityService.CreateAsync`. The entity that call returns is what callers use.
        /// This helper does not commit; both callers commit right after it.
        /// </summary>
        private async Task<RpaProjectVersion> CreateVersionAsync(IMasterDataBase context, RpaProject project,
            ProjectVersionModel projectVersionModel)
        {
            // A null or empty version string defaults to "1.0.0". `VersionDescription` takes
            // precedence over `Description` when it is not null.
            var version = new RpaProjectVersion
            {
                Project = project,
                EntryPoint = projectVersionModel.EntryPoint,
                Version = string.IsNullOrEmpty(projectVersionModel.Version) ? "1.0.0" : projectVersionModel.Version,
                Description = projectVersionModel.VersionDescription ?? projectVersionModel.Description,
                HasDependencies = projectVersionModel.HasDependencies,
                FileType = projectVersionModel.FileType
            };

            return await _storedEntityService.CreateAsync(context, version, projectVersionModel.FileStream);
        }

        /// <summary>
        /// The text filter is applied first, then the expression built for the current user, then
        /// ordering. Without sorters, rows are ordered by `Id`, which keeps `Skip`/`Take` pages
        /// consistent between calls.
        /// </summary>
        private IQueryable<ProjectCustomQueryResultItem> BuildQuery(
            ProjectListFilter filter,
            ListSortingModel[] sorters,
            ICustomDataQueryProvider<ProjectCustomQueryResultItem> queryProvider)
        {
            var result = queryProvider.Query();

            var customFilterString = ProjectListExpressionTextBuilder.GetCustomFilterString(filter);
            if (!string.IsNullOrEmpty(customFilterString))
            {
                result = result.Where(customFilterString);
            }

            // This mutates the caller's filter object and must run before `ToExpression`, so the
            // generated expression includes the updated access group fast filter.
            filter.UpdateAccessGroupFastFilterFromGlobalFilter();
            result = result.Where(filter.ToExpression(_user));

            if (sorters == null || sorters.Length == 0)
            {
                result = result.OrderBy(x => x.Id);
            }
            else
            {
                result = result.OrderBy(sorters.ToOrdering(MapSortingField));
            }

            return result;
        }

        /// <summary>
        /// Maps UI sort field names to `ProjectCustomQueryResultItem` property names. Unknown names
        /// pass through unchanged: "author" becomes `AuthorName`, while "id" stays "id". The
        /// dictionary is rebuilt on every call.
        /// </summary>
        private string MapSortingField(string field)
            => new Dictionary<string, string>
            {
                { "name", nameof(ProjectCustomQueryResultItem.Name) },
                { "description", nameof(ProjectCustomQueryResultItem.Description) },
                { "author", nameof(ProjectCustomQueryResultItem.AuthorName) },
                { "actualVersion", nameof(ProjectCustomQueryResultItem.ActiveVersionNum) },
                { "accessGroup", nameof(ProjectCustomQueryResultItem.AccessGroupName) },
            }
            .TryGetValue(field, out var sortField) ? sortField : field;

        /// <summary>
        /// Null or empty fields are returned as given. "activeVersion" maps to the `Version` string
        /// column, so sorting by it here is by text rather than by semantic version. Unmapped names
        /// pass through unchanged.
        /// </summary>
        private string MapVersionsSortingField(string field)
            => !string.IsNullOrEmpty(field) && new Dictionary<string, string>
            {
                { "activeVersion", nameof(ProjectVersionViewModelTable.Version) },
                { "description", nameof(ProjectVersionViewModelTable.Description) },
                { "entryPoint", nameof(ProjectVersionViewModelTable.EntryPoint) },
                { "createdOn", nameof(ProjectVersionViewModelTable.CreatedOn) },
                { "createdBy", nameof(ProjectVersionViewModelTable.CreatedBy) },
            }
            .TryGetValue(field, out var sortField) ? sortField : field;

        /// <summary>
        /// Asks the work definition list service for every item fast-filtered by this project's id,
        /// passed as a string. There are no sorters, skip is 0 and take is `int.MaxValue`, so the
        /// result is effectively unpaged.
        /// </summary>
        private async Task<List<WorkDefinitionListItem>> ListDependentWorkDefinitions(long projectId)
        {
            var result = await _workDefinitionListService.ListAsync(new WorkDefinitionListFilter
            {
                FastFilters = new List<FastFilterItem>(1) { new() { ElementType = FilterElements.Project, Value = projectId.ToString() } },
            }, [], 0, int.MaxValue, false);

            return result.Items;
        }

        /// <summary>
        /// Queries work definitions directly by `UsedProjectVersionId`, excluding soft-deleted
        /// ones, and returns them keyed by id with their names.
        /// </summary>
        private async Task<Dictionary<long, string>> ListVersionDependentWorkDefinitions(long versionId)
        {
            return await _databaseFactory.QueryAsync<WorkDefinition, Dictionary<long, string>>(async q =>
                await q.Where(x => x.UsedProjectVersionId == versionId && !x.IsDeleted).ToDictionaryAsync(p => p.Id, p => p.Name));
        }
    }
}
