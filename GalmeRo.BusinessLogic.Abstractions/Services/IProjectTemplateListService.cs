/*
 * Declares project template management in a layout that mirrors the project list service. It has
 * paged and streamed listing, single reads, create, update and delete for templates, plus a
 * versions group. List calls take a filter, nullable sorters and skip/take, and the stream call
 * omits paging. Version changes return a ProjectTemplateVersionUpdateResult.
 */
using GalmeRo.Common.Attributes;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.ViewModels.Lists;
using GalmeRo.BusinessLogic.Abstractions.Models.RpaProjectTemplates;

namespace GalmeRo.BusinessLogic.Abstractions.Services;

[MasterService]
public interface IProjectTemplateListService
{
    Task<ListItemsResult<ProjectTemplateListItem>> ListAsync(ProjectTemplateListFilter filter, ListSortingModel[]? sorters, int skip,
        int take);
    
    IAsyncEnumerable<ProjectTemplateListItem> StreamAsync(ProjectTemplateListFilter filter, ListSortingModel[]? sorters);
    
    /// <summary>
    /// withoutIncludes defaults to false, so a lighter read has to be requested explicitly.
    /// </summary>
    Task<ProjectTemplateModelEdit?> GetByIdAsync(long templateId, bool withoutIncludes = false);
    
    
    
    /// <summary>
    /// Creation takes a template version model, not a separate template model, and returns a
    /// nullable id.
    /// </summary>
    Task<long?> CreateAsync(ProjectTemplateVersionModel templateVersionModel);
    
    Task UpdateAsync(ProjectTemplateModelEdit projectModel);
    
    Task DeleteByIdAsync(long templateId);
    
    #region Versions

    Task<ListItemsResult<ProjectTemplateVersionListItem>> ListVersionsAsync(ProjectTemplateVersionListFilter filter, ListSortingModel[]? sorters, int skip,
        int take);

    /// <summary>
    /// Only this version read requires a readEntries flag and a cancellation token.
    /// </summary>
    Task<ProjectTemplateVersionModel?> GetVersionByIdAsync(long versionId, bool readEntries, CancellationToken cancellationToken);

    /// <summary>
    /// Takes the template id, although the method name says project.
    /// </summary>
    Task<ProjectTemplateVersionModel?> GetActiveVersionByProjectIdAsync(long templateId);

    /// <summary>
    /// Takes the template id, and returns a ProjectTemplateVersionModelNew where the other version
    /// calls return an update result.
    /// </summary>
    Task<ProjectTemplateVersionModelNew> CreateVersionAsync(long templateId);
    
    Task<ProjectTemplateVersionUpdateResult> UploadVersionAsync(ProjectTemplateVersionModel versionModel);

    /// <summary>
    /// Needs both the template id and the id of the version to make active.
    /// </summary>
    Task<ProjectTemplateVersionUpdateResult> SetActiveVersionAsync(long templateId, long versionId);
    
    Task<ProjectTemplateVersionUpdateResult> UpdateVersionAsync(ProjectTemplateVersionModel model);
    
    Task<ProjectTemplateVersionUpdateResult> DeleteVersionByIdAsync(long versionId);

    #endregion
}
