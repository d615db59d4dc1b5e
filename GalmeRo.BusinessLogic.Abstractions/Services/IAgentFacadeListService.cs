/*
 * Read-side agent listing: a paged ListAsync, an unpaged StreamAsync over the same filter and
 * sorters, one edit model by id, and the work definitions that depend on one agent.
 */
using GalmeRo.BusinessLogic.Abstractions.Models.Agent;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.ViewModels;
using GalmeRo.Common.ViewModels.Lists;

namespace GalmeRo.BusinessLogic.Abstractions.Services;

public interface IAgentFacadeListService
{
    /// <summary>
    /// skip and take page the result; StreamAsync below takes the same filter and sorters but no
    /// paging.
    /// </summary>
    Task<ListItemsResult<AgentFacadeListItem>> ListAsync(AgentFacadeListFilter filter, ListSortingModel[] sorters,
        int skip, int take);
    Task<AgentModelEdit> GetByIdAsync(long agentId);
    Task<List<DependentWorkDefinitionInputViewModel>> ListAgentDependentWorkDefinitions(int agentId);
    IAsyncEnumerable<AgentFacadeListItem> StreamAsync(AgentFacadeListFilter filter, ListSortingModel[] sorters);
}
