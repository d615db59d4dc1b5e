/*
 * Declares listing, lookup, deletion and download of NuGet dependencies. The list calls page
 * through skip and take. The stream calls take the same filter and nullable sorters but no paging
 * pair.
 */
using GalmeRo.Common.Attributes;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.ViewModels.Lists;

namespace GalmeRo.BusinessLogic.Abstractions.Services;

[MasterService]
public interface INugetDependencyListService
{
    Task<ListItemsResult<NugetDependencyListItem>> ListAsync(NugetDependencyListFilter filter,
        ListSortingModel[]? sorters,
        int skip,
        int take);

    IAsyncEnumerable<NugetDependencyListItem> StreamAsync(NugetDependencyListFilter filter,
        ListSortingModel[]? sorters);

    /// <summary>
    /// Lists the versions of one dependency, chosen by numeric id, using its own filter type.
    /// </summary>
    Task<ListItemsResult<NugetDependencyVersionListItem>> VersionsListAsync(long dependencyId,
        NugetDependencyVersionListFilter filter,
        ListSortingModel[]? sorters,
        int skip,
        int take);

    /// <summary>
    /// The info lookup and both delete calls address a dependency by name, while download uses the
    /// numeric id.
    /// </summary>
    Task<NugetDependencyInfoModel?> GetNugetDependencyInfoModel(string name);

    Task DeleteAllVersionsOfNugetDependencyAsync(string name);

    Task DeleteNugetDependencyVersionAsync(string name, string version);

    /// <summary>
    /// Returns the content stream together with a file name.
    /// </summary>
    Task<(Stream Stream, string FileName)> DownloadNugetDependencyAsync(long id);
}
