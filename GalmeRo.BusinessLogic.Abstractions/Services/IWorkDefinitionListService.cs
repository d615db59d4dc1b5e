/*
 * Serves work definitions in two list shapes: a UI list with its own filter and item type, and a
 * plain list. Both are paged with skip and take, and the UI list can also be streamed. It also
 * handles lookup by id or name, create, update, delete, parameter and agent reads, an id and title
 * listing, and an existence check.
 */
using GalmeRo.BusinessLogic.Abstractions.Models.WorkDefinitions;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.ViewModels.Lists;

namespace GalmeRo.BusinessLogic.Abstractions.Services
{
    public interface IWorkDefinitionListService
    {
        /// <summary>
        /// showDefault defaults to false here and on ListAsync and StreamAsync, so callers must opt
        /// in explicitly.
        /// </summary>
        Task<ListItemsResult<WorkDefinitionUiListItem>> UiListAsync(WorkDefinitionUiListFilter filter,
                                                                    ListSortingModel[] sorters,
                                                                    int skip,
                                                                    int take,
                                                                    bool showDefault = false);

        /// <summary>
        /// Returns the agents of one work definition as UI list agent items.
        /// </summary>
        Task<List<WorkDefinitionUiListAgentItem>> GetWorkDefinitionAgents(long workDefinitionId);

        Task<ListItemsResult<WorkDefinitionListItem>> ListAsync(WorkDefinitionListFilter filter,
                                                                ListSortingModel[] sorters,
                                                                int skip,
                                                                int take,
                                                                bool showDefault = false);

        /// <summary>
        /// Takes the same filter type as UiListAsync but has no skip or take, so the result is not
        /// paged.
        /// </summary>
        IAsyncEnumerable<WorkDefinitionUiListItem> StreamAsync(WorkDefinitionUiListFilter filter,
                                                               ListSortingModel[] sorters,
                                                               bool showDefault = false);

        /// <summary>
        /// withoutIncludes defaults to false, and the result is nullable.
        /// </summary>
        Task<WorkDefinition?> GetByIdAsync(long id, bool withoutIncludes = false);
        Task<WorkDefinition?> GetDefinitionByIdAsync(long id);
        Task<WorkDefinitionModel?> GetModelByIdAsync(long id);
        Task<WorkDefinition?> GetByNameAsync(string name);

        /// <summary>
        /// Create returns a nullable id, while update and delete return a
        /// WorkDefinitionUpdateResult.
        /// </summary>
        Task<long?> CreateAsync(WorkDefinitionModel model);
        Task<WorkDefinitionUpdateResult> UpdateAsync(WorkDefinitionModel model);
        Task<WorkDefinitionUpdateResult> DeleteByIdAsync(long workDefinitionId);
        Task<List<WorkDefinitionParameter>> GetParametersAsync(long workDefinitionId);

        /// <summary>
        /// Returns id and title pairs. accessGroupId is optional and defaults to null.
        /// </summary>
        Task<List<IdTitlePair>> ListAllWorkDefinitionsAsync(long? accessGroupId = null);
        Task<bool> CheckIfExistsAsync(long workDefinitionId);
    }
}
