/*
 * Serves the list, detail, version, delete and download operations for stored NuGet packages shown
 * as dependencies. ListAsync and StreamAsync share BuildQuery over the custom dependency query.
 * VersionsListAsync repeats the same filter-then-sort steps over package rows projected to version
 * items. GetNugetDependencyInfoModel reads package rows by name. Deletion and file content are
 * handed to the package deletion and package content services.
 */
using Master.Common;

using Microsoft.EntityFrameworkCore;

using NuGet.Versioning;

using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Specifications;
using GalmeRo.BusinessLogic.Specifications.NugetDependencies;
using GalmeRo.Common.Filters;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Infrastructure.CustomQueries;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.ViewModels.Lists;
using GalmeRo.NuGetServer.Core.Entities;
using GalmeRo.NuGetServer.Core.Services.Content;
using GalmeRo.NuGetServer.Core.Services.Indexing;

namespace GalmeRo.BusinessLogic.Services.Presentation;

public class NugetDependencyListService : INugetDependencyListService
{
	private readonly IMasterDatabaseFactory _databaseFactory;
	private readonly IDateTimeProvider _dateTimeProvider;
	private readonly IPackageDeletionService _packageDeletionService;
	private readonly IPackageContentService _packageContentService;

	public NugetDependencyListService(IMasterDatabaseFactory databaseFactory, IDateTimeProvider dateTimeProvider, IPackageDeletionService packageDeletionService, IPackageContentService packageContentService)
	{
		_databaseFactory = databaseFactory;
		_dateTimeProvider = dateTimeProvider;
		_packageDeletionService = packageDeletionService;
		_packageContentService = packageContentService;
	}

	/// <summary>
	/// The total is counted on the filtered, sorted query before Skip/Take, so it covers every
	/// match and not just the page. For example, 45 matches with skip 40 and take 20 gives 5 items
	/// and a total of 45. Rows are mapped to NugetDependencyListItem in memory after ToListAsync.
	/// </summary>
	public async Task<ListItemsResult<NugetDependencyListItem>> ListAsync(NugetDependencyListFilter filter, ListSortingModel[] sorters, int skip, int take)
	{
		return await _databaseFactory.RunCustomQueryAsync<NuGetDependencyCustomQueryResultItem, ListItemsResult<NugetDependencyListItem>>(async queryProvider =>
		{
			var query = BuildQuery(filter, sorters, queryProvider);

			int totalCount = await query.CountAsync();

			var items = (await query
					.Skip(skip)
					.Take(take)
					.ToListAsync())
				.Select(x => new NugetDependencyListItem(x))
				.ToList();

			return new ListItemsResult<NugetDependencyListItem>(items, totalCount);
		});
	}

	/// <summary>
	/// Uses the same filter and order as ListAsync but with no count and no paging, so every
	/// matching row is yielded in that order.
	/// </summary>
	public IAsyncEnumerable<NugetDependencyListItem> StreamAsync(NugetDependencyListFilter filter, ListSortingModel[] sorters)
	{
		return _databaseFactory.StreamCustomQueryAsync<NuGetDependencyCustomQueryResultItem, NugetDependencyListItem>(queryProvider =>
		{
			var query = BuildQuery(filter, sorters, queryProvider);
			return query
				.Select(x => new NugetDependencyListItem(x))
				.AsAsyncEnumerable();
		});
	}

	public async Task<NugetDependencyInfoModel?> GetNugetDependencyInfoModel(string name)
	{
		// Versions are first ordered by their normalized string, then reordered below by NuGet
		// version precedence.
		var result = await _databaseFactory.QueryAsync<NugetPackage, List<NugetPackage>?>(async packages =>
			await packages
				.Where(p => p.Name == name)
				.OrderByDescending(p => p.NormalizedVersionString)
				.ToListAsync());

		// No package with this name yields null rather than an empty model.
		if (result == null || result.Count <= 0)
		{
			return null;
		}

		// The database order is by string, where "9.0.0" sorts above "10.0.0". NuGetVersion
		// precedence puts 10.0.0 first and 1.0.0-beta below 1.0.0. Parse throws if a stored string
		// is not a valid version.
		result = result.OrderByDescending(p => NuGetVersion.Parse(p.NormalizedVersionString)).ToList();

		// The first row is the highest version, so description, authors and tags come from
		// that version.
		return new NugetDependencyInfoModel
		{
			Id = result.First().Id,
			Name = result.First().Name,
			Description = result.First().Description,
			Authors = result.First().StringAuthors,
			Tags = result.First().StringTags,
			LastVersion = result.First().NormalizedVersionString,
			Versions = result.Select(p => p.NormalizedVersionString).ToArray()
		};
	}

	/// <summary>
	/// Maps two client sort keys to entity property names, so "dependencyType" becomes "FileType".
	/// Any other key, including null or empty, passes through unchanged. Lookup is case-sensitive,
	/// so "DependencyType" is not mapped.
	/// </summary>
	private string MapSortingField(string field)
	{
		var sortingFieldMapping = new Dictionary<string, string>
		{
			["description"] = "Description",
			["dependencyType"] = "FileType",
		};

		return string.IsNullOrEmpty(field) || !sortingFieldMapping.TryGetValue(field, out string? mappedField)
			? field
			: mappedField;
	}

	private IQueryable<NuGetDependencyCustomQueryResultItem> BuildQuery(NugetDependencyListFilter filter, ListSortingModel[] sorters, ICustomDataQueryProvider<NuGetDependencyCustomQueryResultItem> queryProvider)
	{
		var query = queryProvider.Query();

		// The text filter built from the filter model, the date provider and the time zone offset
		// is applied first. The filter's own expression is then ANDed on. An empty text filter is
		// skipped.
		string customFilter = ExpressionTextBuilder.GetCustomFilterString(filter, _dateTimeProvider,
			RuntimeContext.TimeZoneOffset);

		if (!string.IsNullOrEmpty(customFilter))
		{
			query = query.Where(customFilter);
		}

		query = query.Where(filter.ToExpression());

		// Without sorters, ordering by Id gives a fixed order, so consecutive Skip/Take pages
		// neither overlap nor miss rows.
		if (sorters == null || sorters.Length == 0)
		{
			query = query.OrderBy(x => x.Id);
		}
		else
		{
			query = query.OrderBy(sorters.ToOrdering(MapSortingField));
		}

		return query;
	}

	/// <summary>
	/// Finds the package name for dependencyId, then lists every package row with that name, one
	/// row per version.
	/// </summary>
	public async Task<ListItemsResult<NugetDependencyVersionListItem>> VersionsListAsync(long dependencyId, NugetDependencyVersionListFilter filter, ListSortingModel[] sorters, int skip, int take)
	{
		return await _databaseFactory.QueryAsync(async (IQueryable<NugetPackage> query) =>
		{
			string nugetName = await query
				.Where(p => p.Id == dependencyId)
				.Select(p => p.Name)
				.FirstOrDefaultAsync();

			// Filtering and sorting run after this projection, so they work on the version item
			// fields such as Version, CreatedOn and License.
			var baseQuery = query
				.Where(p => p.Name == nugetName)
				.Select(p => new NugetDependencyVersionListItem
				{
					Id = p.Id,
					Authors = p.Authors.Select(a => a.Name),
					Version = p.NormalizedVersionString,
					CreatedOn = p.CreatedOn,
					License = p.License.Name
				});

			string customFilter = ExpressionTextBuilder.GetCustomFilterString(filter, _dateTimeProvider,
				RuntimeContext.TimeZoneOffset);

			if (!string.IsNullOrEmpty(customFilter))
			{
				baseQuery = baseQuery.Where(customFilter);
			}

			baseQuery = baseQuery.Where(filter.ToExpression());

			if (sorters == null || sorters.Length == 0)
			{
				baseQuery = baseQuery.OrderBy(x => x.Id);
			}
			else
			{
				baseQuery = baseQuery.OrderBy(sorters.ToOrdering(MapSortingField));
			}
			// Counted before paging, as in ListAsync.
			int totalCount = await baseQuery.CountAsync();

			var items = await baseQuery
				.Skip(skip)
				.Take(take)
				.ToListAsync();

			return new ListItemsResult<NugetDependencyVersionListItem>(items, totalCount);

		});
	}

	public async Task DeleteNugetDependencyVersionAsync(string name, string version)
	{
		// An unparseable version string returns without deleting anything. After a successful
		// TryParse, nugetVersion is non-null, which the ! relies on.
		if (!NuGet.Versioning.NuGetVersion.TryParse(version, out NuGet.Versioning.NuGetVersion? nugetVersion))
		{
			return;
		}

		// CancellationToken.None means a caller cannot cancel a deletion once it starts.
		await _packageDeletionService.DeletePackageAsync(name, nugetVersion!, CancellationToken.None);
	}

	public async Task DeleteAllVersionsOfNugetDependencyAsync(string name)
	{
		await _packageDeletionService.DeleteAllPackagesAsync(name, CancellationToken.None);
	}

	/// <summary>
	/// The file name joins name and version, so "Foo" at "1.2.0" gives "Foo.1.2.0.nupkg". The
	/// stream is not disposed here; the caller owns it.
	/// </summary>
	public async Task<(Stream Stream, string FileName)> DownloadNugetDependencyAsync(long id)
	{
		var package = await _databaseFactory.GetByIdOrThrowAsync<NugetPackage>(id);
		var fileName = $"{package.Name}.{package.Version}.nupkg";
		var stream = await _packageContentService.GetPackageContentStreamOrNullAsync(package.Name, package.Version, CancellationToken.None);

		return (stream, fileName);
	}
}
