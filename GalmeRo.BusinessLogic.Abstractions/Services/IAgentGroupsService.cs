/*
 * Agent group storage keyed by long id: single and batch lookup, full retrieval, a paged filtered
 * list with a client time zone offset, create, update, delete, and a group's bound agents as a
 * long-to-string map.
 */
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.ViewModels;
using GalmeRo.Common.ViewModels.Lists;

namespace GalmeRo.BusinessLogic.Abstractions.Services;

public interface IAgentGroupsService
{
    Task<AgentGroup> GetByIdAsync(long id);
    Task<List<AgentGroup>> ListAgentGroupsByIdsAsync(List<long> agentGroupIds);
    /// <summary>
    /// The nullable flag has three states, and null is used when the caller omits it.
    /// </summary>
    Task<List<AgentGroup>> GetAllAsync(bool? loadRelatedEntities = null);
    Task<ListItemsResult<AgentGroupListItem>> ListAsync(AgentGroupsListFilter filter, ListSortingModel[] sorters, int clientTimeZoneOffset, int skip, int take);
    Task<AgentGroup> CreateAsync(AgentGroup agentGroup);
    Task UpdateAsync(AgentGroup agentGroup);
    Task DeleteAsync(long id);
    Task<Dictionary<long, string>> GetBindedAgentsAsync(long id);
}
