/*
 * Creates, edits, deletes and lists dependencies and their versions. Tag, license and author names
 * are resolved through the dictionary service before a write transaction opens, and each write
 * commits explicitly inside `_databaseFactory.RunInTransactionAsync`. `CreateAsync` and
 * `UploadVersionAsync` share `GetOrCreateVersionAsync`, which either returns a matching version or
 * stores a new one with its file and makes it the dependency's current version. The paged and
 * streamed list methods build their queries in the same order: a text filter expression, then the
 * typed filter expression, then ordering, with `Id` as the default.
 */
using System.Linq.Dynamic.Core;
using Master.Common;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using GalmeRo.BusinessLogic.Abstractions.Models.Dependencies;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Exceptions;
using GalmeRo.BusinessLogic.Specifications;
using GalmeRo.BusinessLogic.Specifications.Dependencies;
using GalmeRo.BusinessLogic.Specifications.Tasks;
using GalmeRo.Common.Filters;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.Identity;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Infrastructure.CustomQueries;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.ViewModels;
using GalmeRo.Common.ViewModels.Lists;
using System.Linq;

namespace GalmeRo.BusinessLogic.Services;

/// <summary>
/// Passes the database factory and stored entity service to the versioned base class, and overrides
/// its `FindVersionAsync` lookup.
/// </summary>
public class DependenciesService : VersionedStoredEntityService<Dependency, DependencyVersion>, IDependenciesService
{
    private readonly IMasterDatabaseFactory _databaseFactory;
    private readonly IMasterUser _masterUser;
    private readonly IStoredEntityService _storedEntityService;
    private readonly IDictionaryService _dictionaryService;
    private readonly IDateTimeProvider _dateTimeProvider;
    private readonly IAuditHelperService _auditHelperService;
    private readonly ILogger<IDependenciesService> _logger;

    public DependenciesService(IMasterDatabaseFactory databaseFactory, IMasterUser masterUser, IStoredEntityService storedEntityService, IDictionaryService dictionaryService, IDateTimeProvider dateTimeProvider, IAuditHelperService auditHelperService, ILogger<IDependenciesService> logger)
        : base(databaseFactory, storedEntityService)
    {
        _databaseFactory = databaseFactory;
        _masterUser = masterUser;
        _storedEntityService = storedEntityService;
        _dictionaryService = dictionaryService;
        _dateTimeProvider = dateTimeProvider;
        _auditHelperService = auditHelperService;
        _logger = logger;
    }

    public async Task<Dependency> CreateAsync(DependencyModelNew dependencyModelNew)
    {
        // The returned tag entries supply the ids linked below, so their lookup or creation
        // happens before and outside the transaction.
        var tags = await _dictionaryService.EnsureItemsExistAsync<DependencyTag>(dependencyModelNew.Tags);

        return await _databaseFactory.RunInTransactionAsync(async database =>
        {
            var dependency = new Dependency
            {
                FileType = dependencyModelNew.FileType,
                Name = dependencyModelNew.Name,
                Description = dependencyModelNew.Description ?? string.Empty,
                DependenciesTags = new List<DependencyToTag>(),
                Versions = new List<DependencyVersion>()
            };

            // One link row is added per resolved tag, pointing back to the new dependency object
            // rather than only to an id.
            tags.ForEach(tag =>
            {
                dependency.DependenciesTags.Add(new DependencyToTag
                {
                    Dependency = dependency,
                    DependencyTagId = tag.Id
                });
            });

            // The value returned by `Insert` is what the caller gets back, not the local
            // `dependency` object.
            var createdDependency = database.Insert(dependency);

            // The version helper sets `CurrentVersionId` and marks the dependency updated, so it
            // must run before the commit below.
            await GetOrCreateVersionAsync(database, dependency, dependencyModelNew.Version);

            // A single commit saves the dependency, its tag links, the first version and the
            // current version pointer together.
            await database.CommitAsync();

            return createdDependency;
        });
    }

    public async Task<DependencyVersion> UploadVersionAsync(long dependencyId, DependencyVersionModelNew dependencyVersionModel)
    {
        return await _databaseFactory.RunInTransactionAsync(async database =>
        {
            // The dependency is loaded inside the same transaction because the helper updates its
            // `CurrentVersionId`.
            var dependency = await database.FindOrThrowAsync<Dependency>(p => p.Id == dependencyId);

            var dependencyVersion = await GetOrCreateVersionAsync(database, dependency, dependencyVersionModel);

            await database.CommitAsync();

            return dependencyVersion;
        });
    }

    /// <summary>
    /// Does not commit; callers commit after it returns. If a version with the same string already
    /// exists for this dependency, that row is returned unchanged: the supplied file, license and
    /// authors are ignored and `CurrentVersionId` is not moved. For example, uploading "1.2.0"
    /// twice returns the first "1.2.0" row.
    /// </summary>
    private async Task<DependencyVersion> GetOrCreateVersionAsync(IMasterDataBase context, Dependency dependency, DependencyVersionModelNew dependencyVersionModel)
    {
        // License and authors are resolved before the existence check, so the dictionary calls run
        // even when the version already exists.
        var license = await _dictionaryService.EnsureItemExistAsync<DependencyLicense>(dependencyVersionModel.License);
        var authors = await _dictionaryService.EnsureItemsExistAsync<DependencyAuthor>(dependencyVersionModel.Authors);

        // Matching is by exact version string within this dependency only; other dependencies may
        // reuse the same string.
        var existedDependencyVersion = await context.FindAsync<DependencyVersion>(v => v.DependencyId == dependency.Id && v.Version == dependencyVersionModel.Version);
        if (existedDependencyVersion != null)
        {
            return existedDependencyVersion;
        }

        // `LicenseId` stays null when no license entry is resolved. The version carries both
        // `DependencyId` and the `Dependency` object, so it is linked even when called from
        // `CreateAsync` before that commit.
        var dependencyVersion = new DependencyVersion
        {
            DependencyId = dependency.Id,
            Version = dependencyVersionModel.Version,
            LicenseId = license?.Id,
            CreatedOn = _dateTimeProvider.Now,
            CreatedBy = _masterUser.Login,
            DependencyVersionsAuthors = new List<DependencyVersionToAuthor>(),
            Dependency = dependency
        };

        // Each resolved author becomes one link row on the new version.
        authors.ForEach(author =>
        {
            dependencyVersion.DependencyVersionsAuthors.Add(new DependencyVersionToAuthor
            {
                DependencyVersion = dependencyVersion,
                DependencyAuthorId = author.Id
            });
        });

        // The stored entity service receives the open context and the file stream, so the file and
        // the version row are written together with the caller's commit.
        var createdDependencyVersion = await _storedEntityService.CreateAsync(context, dependencyVersion, dependencyVersionModel.FileStream);

        // Any newly created version becomes current, whatever its version string; uploading
        // "1.0.0" after "2.0.0" makes "1.0.0" current.
        dependency.CurrentVersionId = createdDependencyVersion.Id;

        context.Update(dependency);

        return createdDependencyVersion;
    }

    /// <summary>
    /// Only the tag set and the description change; name and file type stay as they were. Tags are
    /// synchronised rather than replaced: existing links {1,2} with requested tags {2,3} remove 1,
    /// keep 2 and add 3.
    /// </summary>
    public async Task UpdateAsync(DependencyModelEdit dependencyModelEdit)
    {
        var tags = await _dictionaryService.EnsureItemsExistAsync<DependencyTag>(dependencyModelEdit.Tags);

        await _databaseFactory.RunInTransactionAsync(async database =>
        {
            var dependency = await database.GetByIdOrThrowAsync<Dependency>(dependencyModelEdit.Id);

            var tagsIds = tags.Select(p => p.Id);

            // Links whose tag is no longer requested are dropped first, so the snapshot below
            // holds only tags that are kept.
            dependency.DependenciesTags.RemoveAll(p => !tagsIds.Contains(p.DependencyTagId));

            // `ToList` fixes the kept tag ids before the lazy `tagsToInsert` query is run by
            // `AddRange`.
            var existedTags = dependency.DependenciesTags.Select(p => p.DependencyTagId).ToList();

            var tagsToInsert = tags.Where(p => !existedTags.Contains(p.Id)).Select(p => new DependencyToTag
            {
                Dependency = dependency,
                DependencyTagId = p.Id
            });

            dependency.DependenciesTags.AddRange(tagsToInsert);

            // A null description is stored as an empty string, the same rule `CreateAsync` uses.
            dependency.Description = dependencyModelEdit.Description ?? string.Empty;

            database.Update(dependency);

            await database.CommitAsync();
        });
    }

    /// <summary>
    /// Synchronises authors with the same remove-then-add pattern as tags in `UpdateAsync`, and
    /// overwrites the version string and license. The stored file and the dependency's
    /// `CurrentVersionId` are not touched.
    /// </summary>
    public async Task UpdateVersionAsync(DependencyVersionModelEdit dependencyVersionModel)
    {
        var license = await _dictionaryService.EnsureItemExistAsync<DependencyLicense>(dependencyVersionModel.License);
        var authors = await _dictionaryService.EnsureItemsExistAsync<DependencyAuthor>(dependencyVersionModel.Authors);

        await _databaseFactory.RunInTransactionAsync(async database =>
        {
            var dependencyVersion = await database.GetByIdOrThrowAsync<DependencyVersion>(dependencyVersionModel.Id);

            var authorsIds = authors.Select(p => p.Id);

            dependencyVersion.DependencyVersionsAuthors.RemoveAll(p => !authorsIds.Contains(p.DependencyAuthorId));

            var existedAuthors = dependencyVersion.DependencyVersionsAuthors.Select(p => p.DependencyAuthorId).ToList();

            var authorsToInsert = authors.Where(p => !existedAuthors.Contains(p.Id)).Select(p => new DependencyVersionToAuthor
            {
                DependencyVersion = dependencyVersion,
                DependencyAuthorId = p.Id
            });

            dependencyVersion.DependencyVersionsAuthors.AddRange(authorsToInsert);

            dependencyVersion.Version = dependencyVersionModel.Version;
            // A null license result clears any license the version had.
            dependencyVersion.LicenseId = license?.Id;

            database.Update(dependencyVersion);

            await database.CommitAsync();
        });
    }

    public async Task<Dependency?> GetAsync(long id)
    {
        return await _databaseFactory.GetByIdAsync<Dependency>(id);
    }

    /// <summary>
    /// `SingleOrDefaultAsync` returns null when no dependency has this name and throws if more than
    /// one does.
    /// </summary>
    public async Task<Dependency?> GetAsync(string name)
    {
        return await _databaseFactory.QuerySingleAsync<Dependency>(async (versions) =>
            await versions.SingleOrDefaultAsync(p => p.Name == name));
    }

    /// <summary>
    /// With no version given, the dependency's current version is returned.
    /// </summary>
    public override async Task<DependencyVersion> FindVersionAsync(long dependencyId, string? version = null)
    {
        // The dependency is read first only to learn `CurrentVersionId`; it is not used when a
        // version string is given.
        var dependency = await _databaseFactory.GetByIdOrThrowAsync<Dependency>(dependencyId);
        var currentVersionId = dependency.CurrentVersionId;

        // The result includes `Dependency` and `Setting`. With no version string and no current
        // version set, nothing matches and the exception is thrown, with an empty version in its
        // message.
        return await _databaseFactory.QuerySingleAsync<DependencyVersion>(versions => versions.SingleOrDefaultAsync(x =>
                       x.DependencyId == dependencyId && (version == null ? x.Id == currentVersionId : x.Version == version)),
                   QueryInclude<DependencyVersion>.Define(v => v.Include(i => i.Dependency).Include(i => i.Setting)))
               ?? throw new EntityNotFoundException($"Version '{version}' not found for dependency with Id: {dependencyId}");
    }

    public async Task<DependencyVersion> GetVersionAsync(string dependencyName, string version)
    {
        // Matches on the dependency's name and the exact version string; no related entities are
        // included.
        var entity = await _databaseFactory.QuerySingleAsync<DependencyVersion>(async (versions) =>
            await versions.SingleOrDefaultAsync(p => p.Dependency.Name == dependencyName && p.Version == version));

        if (entity is null)
        {
            throw new EntityNotFoundException();
        }

        return entity;
    }

    public async Task DeleteAsync(int id)
    {
        await _databaseFactory.RunInTransactionAsync(async database =>
        {
            var dependency = await database.GetByIdOrThrowAsync<Dependency>(id);

            // The versions are copied to a list before `Remove`, so file deletion below still has
            // every version object after the dependency is gone.
            var dependencyVersions = dependency.Versions.ToList();

            database.Remove<Dependency>(dependency);

            await database.CommitAsync();

            // Stored files are deleted only after the removal is committed, so a failing commit
            // leaves no rows whose files are already gone.
            foreach (var dependencyVersion in dependencyVersions)
            {
                await _storedEntityService.DeleteFileAsync(dependencyVersion);
            }

            // Files kept in the database are cleared only when the versions are saved again.
            await database.CommitAsync();

            // The audit record and log entry are written only after both commits have completed.
            await _auditHelperService.AddAuditRecord(LoggableAction.Delete, nameof(LoggableSourceName.Dependencies), id, "Dependency was deleted successfully", string.Empty);

            _logger.LogInformation("Dependency successfully deleted. ID: {DependencyId}", id);
        });
    }

    /// <summary>
    /// Returns an empty list without querying when `take` is zero. A null or empty filter matches
    /// every dependency; otherwise the name or any tag name must contain the text.
    /// </summary>
    public async Task<DependenciesListModel> ListAsync(string filter, int skip, int take)
    {
        if (take == 0)
        {
            return new DependenciesListModel
            {
                Dependencies = new List<DependencySummaryModel>()
            };
        }

        var dependencies = await _databaseFactory.QueryAsync<Dependency, DependencySummaryModel>(async (versions) =>
            await versions
                .Where(p => string.IsNullOrEmpty(filter) || p.Name.Contains(filter) || p.DependenciesTags.Any(p1 => p1.DependencyTag.Name.Contains(filter)))
                .Skip(skip)
                .Take(take)
                .Select(p => new DependencySummaryModel
                {
                    Id = p.Id,
                    Title = p.Name,
                    Description = p.Description,
                    LastVersion = p.Versions.OrderByDescending(p1 => p1.CreatedOn).First().Version,
                    Tags = p.DependenciesTags.Select(p1 => p1.DependencyTag.Name)
                })
                .ToListAsync());

        return new DependenciesListModel
        {
            Dependencies = dependencies.ToList()
        };
    }

    public async Task<List<DependencyVersionModel>> VersionsListAsync(long dependencyId)
    {
        // Returns every version of the dependency unpaged; a version without a license shows an
        // empty string.
        return (await _databaseFactory.QueryAsync<DependencyVersion, DependencyVersionModel>(async (versions) =>
            await versions
                .Where(p => p.DependencyId == dependencyId)
                .Select(p =>
                new DependencyVersionModel
                {
                    Id = p.Id,
                    FileId = p.FileId.Value,
                    Version = p.Version,
                    License = p.License == null ? string.Empty : p.License.Name,
                    Authors = p.DependencyVersionsAuthors.Select(p1 => p1.DependencyAuthor.Name)
                })
                .ToListAsync()))
            .ToList();
    }

    /// <summary>
    /// `totalCount` is taken from the filtered query before paging. For example, 45 matches with
    /// `skip` 40 and `take` 10 give five items and a count of 45.
    /// </summary>
    public async Task<ListItemsResult<DependencyListItem>> ListAsync(DependencyListFilter filter, ListSortingModel[] sorters, int skip, int take)
    {
        return await _databaseFactory.RunCustomQueryAsync(async (ICustomDataQueryProvider<DependencyElementViewModel> queryProvider) =>
        {
            var intermediateQuery = BuildQuery(filter, sorters, queryProvider);

            var totalCount = await intermediateQuery.CountAsync();

            var result = await intermediateQuery
                .Skip(skip)
                .Take(take)
                .ToListAsync();

            return new ListItemsResult<DependencyListItem>(result.Select(x => new DependencyListItem(x)).ToList(), totalCount);
        });
    }

    /// <summary>
    /// Uses the same filtering and ordering as the paged list but with no `skip` or `take`,
    /// yielding items as the query streams them.
    /// </summary>
    public IAsyncEnumerable<DependencyListItem> StreamAsync(DependencyListFilter filter, ListSortingModel[] sorters)
    {
        return _databaseFactory.StreamCustomQueryAsync((ICustomDataQueryProvider<DependencyElementViewModel> queryProvider) =>
        {
            var intermediateQuery = BuildQuery(filter, sorters, queryProvider);

            return intermediateQuery.Select(x => new DependencyListItem(x)).AsAsyncEnumerable();
        });
    }

    /// <summary>
    /// The text filter is applied through the string-based `Where` from System.Linq.Dynamic.Core,
    /// using the current time zone offset for date conditions. The typed filter expression is
    /// always applied after it. Without sorters the query is ordered by `Id`, which gives `Skip`
    /// and `Take` a stable order.
    /// </summary>
    private IQueryable<DependencyElementViewModel> BuildQuery(DependencyListFilter filter, ListSortingModel[] sorters, ICustomDataQueryProvider<DependencyElementViewModel> queryProvider)
    {
        IQueryable<DependencyElementViewModel> intermediateQuery = queryProvider.Query();

        var expressionText = ExpressionTextBuilder.GetCustomFilterString(filter, _dateTimeProvider, RuntimeContext.TimeZoneOffset);
        if (!string.IsNullOrEmpty(expressionText))
        {
            intermediateQuery = intermediateQuery.Where(expressionText);
        }

        intermediateQuery = intermediateQuery.Where(filter.ToExpression());

        if (sorters == null || sorters.Length == 0)
        {
            intermediateQuery = intermediateQuery.OrderBy(x => x.Id);
        }
        else
        {
            // Client sort field names are translated by `MapSortingField` before the ordering is
            // built.
            intermediateQuery = intermediateQuery.OrderBy(sorters.ToOrdering(MapSortingField));
        }

        return intermediateQuery;
    }

    public async Task<ListItemsResult<DependencyVersionListItem>> VersionsListAsync(long dependencyId, DependencyVersionListFilter filter, ListSortingModel[] sorters, int skip, int take)
    {
        return await _databaseFactory.QueryAsync<DependencyVersion, ListItemsResult<DependencyVersionListItem>>(async query =>
        {
            var intermediateQuery = query.Where(p => p.DependencyId == dependencyId);

            var expressionText = DependencyVersionListExpressionTextBuilder.GetCustomFilterString(filter, RuntimeContext.TimeZoneOffset);
            if (!string.IsNullOrEmpty(expressionText))
            {
                intermediateQuery = intermediateQuery.Where(expressionText);
            }

            // The author filter applies only when its value parses as an integer; "7" keeps
            // versions linked to author 7, while "abc" adds no author condition.
            var authorFilterItem = filter.CustomFilters.Find(x => x.FilterElement == FilterElements.DependencyAuthor);
            if (authorFilterItem != null && int.TryParse(authorFilterItem.Value, out var authorId))
            {
                intermediateQuery = intermediateQuery.Where(x => x.DependencyVersionsAuthors.Any(a => a.DependencyAuthorId == authorId));
            }

            intermediateQuery = intermediateQuery.Where(filter.ToExpression());

            if (sorters == null || sorters.Length == 0)
            {
                intermediateQuery = intermediateQuery.OrderBy(x => x.Id);
            }
            else
            {
                intermediateQuery = intermediateQuery.OrderBy(sorters.ToOrdering(MapVersionsSortingField));
            }

            // The count is taken after filtering and sorting but before `Skip` and `Take`, so it
            // covers all matching versions.
            var totalCount = await intermediateQuery.AsQueryable().CountAsync();

            var result = await intermediateQuery
                .Skip(skip)
                .Take(take)
                .AsQueryable()
                .ToListAsync();

            return new ListItemsResult<DependencyVersionListItem>(result.Select(p => new DependencyVersionListItem(p)).ToList(), totalCount);
        });
    }

    /// <summary>
    /// Translates client sort field names to entity property names; empty or unmapped names are
    /// returned unchanged. For example "dependencyType" becomes "FileType" and "name" stays "name".
    /// The map is rebuilt on each call.
    /// </summary>
    private string MapSortingField(string? field)
    {
        var map = new Dictionary<string, string>()
        {
            { "description", "Description" },
            { "dependencyType", "FileType" },
        };

        if (string.IsNullOrEmpty(field) || !map.TryGetValue(field, out var mappedField))
        {
            return field;
        }

        return mappedField;
    }

    /// <summary>
    /// "createdBy" is mapped to the `CreatedOn` property; any other name, or an empty one, is
    /// returned unchanged.
    /// </summary>
    private string MapVersionsSortingField(string? field)
    {
        var map = new Dictionary<string, string>()
        {
            { "createdBy", "CreatedOn" },
        };

        if (string.IsNullOrEmpty(field) || !map.TryGetValue(field, out var mappedField))
        {
            return field;
        }

        return mappedField;
    }
}
