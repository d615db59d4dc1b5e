/*
 * Agent management: paged listing and unpaged streaming with the same filter and sorters, lookup
 * by long id or Guid key, and create, update and delete.
 */
using GalmeRo.BusinessLogic.Abstractions.Models.Agent;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.ViewModels;
using GalmeRo.Common.ViewModels.Lists;

namespace GalmeRo.BusinessLogic.Abstractions.Services;

public interface IAgentListService
{
    Task<ListItemsResult<AgentListItem>> ListAsync(AgentListFilter filter, ListSortingModel[] sorters,
        int skip, int take);
    /// <summary>
    /// detailed defaults to false when omitted.
    /// </summary>
    Task<AgentModelEdit> GetByIdAsync(long agentId, bool detailed = false);
    Task<Agent> GetByKeyAsync(Guid agentKey);
    IAsyncEnumerable<AgentListItem> StreamAsync(AgentListFilter filter, ListSortingModel[] sorters);
    /// <summary>
    /// The returned id is nullable, so a caller must handle getting no id back.
    /// </summary>
    Task<long?> CreateAsync(AgentModelNew model);
    /// <summary>
    /// Update reports an AgentUpdateResult rather than returning nothing.
    /// </summary>
    Task<AgentUpdateResult> UpdateAsync(AgentModelEdit model);
    Task DeleteByIdAsync(long agentId);
}
