/*
 * Declares dependency management: create and update dependencies and their versions, fetch them by
 * id, name or name plus version, delete them, and list them in paged, streamed or version-specific
 * form.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GalmeRo.BusinessLogic.Abstractions.Models.Dependencies;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.ViewModels;
using GalmeRo.Common.ViewModels.Lists;

namespace GalmeRo.BusinessLogic.Abstractions.Services
{
    /// <summary>
    /// Also inherits every member of IVersionedStoredEntityService, closed over Dependency and
    /// DependencyVersion.
    /// </summary>
    public interface IDependenciesService : IVersionedStoredEntityService<Dependency, DependencyVersion>
    {
        Task<Dependency> CreateAsync(DependencyModelNew dependencyModelNew);
        Task<DependencyVersion> UploadVersionAsync(long dependencyId, DependencyVersionModelNew dependencyVersionModel);
        Task UpdateAsync(DependencyModelEdit dependencyModelEdit);
        Task UpdateVersionAsync(DependencyVersionModelEdit dependencyVersionModel);
        Task<Dependency> GetAsync(long id);
        Task<Dependency> GetAsync(string name);
        Task<DependencyVersion> GetVersionAsync(string dependencyName, string version);
        /// <summary>
        /// Delete takes an int id, while GetAsync takes a long.
        /// </summary>
        Task DeleteAsync(int id);
        Task<DependenciesListModel> ListAsync(string filter, int skip, int take);
        Task<List<DependencyVersionModel>> VersionsListAsync(long dependencyId);
        /// <summary>
        /// This typed overload takes a filter model and a sorter array with skip/take, unlike the
        /// string-filter ListAsync above.
        /// </summary>
        Task<ListItemsResult<DependencyListItem>> ListAsync(DependencyListFilter filter,
            ListSortingModel[] sorters, int skip, int take);
        /// <summary>
        /// Takes the same filter and sorters as the typed ListAsync but no skip/take, and yields
        /// items as an async sequence.
        /// </summary>
        IAsyncEnumerable<DependencyListItem> StreamAsync(DependencyListFilter filter, ListSortingModel[] sorters);
        /// <summary>
        /// A paged, filtered and sorted counterpart to the plain VersionsListAsync for one
        /// dependency.
        /// </summary>
        Task<ListItemsResult<DependencyVersionListItem>> VersionsListAsync(long dependencyId,
            DependencyVersionListFilter filter, ListSortingModel[] sorters, int skip, int take);
    }
}
