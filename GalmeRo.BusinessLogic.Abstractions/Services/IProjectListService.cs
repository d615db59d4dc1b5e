/*
 * Declares project management in two groups. One covers paged and streamed listing, single reads,
 * create, update and delete for projects. The other covers the same kinds of operations for
 * project versions. List calls take a filter, nullable sorters and a skip/take pair, and the
 * stream call drops the pair. Version changes return a ProjectVersionUpdateResult.
 */
using GalmeRo.Common.Attributes;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.ViewModels.Lists;
using GalmeRo.BusinessLogic.Abstractions.Models.RpaProjects;

namespace GalmeRo.BusinessLogic.Abstractions.Services;

[MasterService]
public interface IProjectListService
{
    #region CoreProjects

    Task<ListItemsResult<ProjectListItem>> ListAsync(ProjectListFilter filter, ListSortingModel[]? sorters, int skip,
        int take);

    IAsyncEnumerable<ProjectListItem> StreamAsync(ProjectListFilter filter, ListSortingModel[]? sorters);

    /// <summary>
    /// withoutIncludes defaults to false, so callers opt in to the lighter read.
    /// </summary>
    Task<ProjectModelEdit?> GetByIdAsync(long projectId, bool withoutIncludes = false);

    /// <summary>
    /// The returned id is nullable, so callers must handle a null result.
    /// </summary>
    Task<long?> CreateAsync(ProjectModelNew model);

    Task UpdateAsync(ProjectModelEdit projectModel);

    Task DeleteByIdAsync(long projectId);

    #endregion

    #region Versions

    Task<ListItemsResult<ProjectVersionListItem>> ListVersionsAsync(ProjectVersionListFilter filter, ListSortingModel[]? sorters, int skip,
        int take);

    /// <summary>
    /// Only this version read requires both a readEntries flag and a cancellation token.
    /// </summary>
    Task<ProjectVersionModel?> GetVersionByIdAsync(long versionId, bool readEntries, CancellationToken cancellationToken);

    Task<ProjectVersionModel?> GetActiveVersionByProjectIdAsync(long projectId);

    Task<ProjectVersionModelNew> CreateVersionAsync(long projectId);
    
    Task<ProjectVersionUpdateResult> UploadVersionAsync(ProjectVersionModel versionModel);

    /// <summary>
    /// Needs both the project id and the id of the version to mark as active.
    /// </summary>
    Task<ProjectVersionUpdateResult> SetActiveVersionAsync(long projectId, long versionId);
    
    Task<ProjectVersionUpdateResult> UpdateVersionAsync(ProjectVersionModel model);

    Task<ProjectVersionUpdateResult> DeleteVersionByIdAsync(long versionId);

    #endregion
}
