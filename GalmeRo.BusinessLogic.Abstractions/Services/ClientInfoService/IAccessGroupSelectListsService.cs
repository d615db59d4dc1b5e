/*
 * Declares four parameterless async fetches. They return full entity lists of agent groups, RPA
 * projects, RPA parameters and work queues.
 */
using Microsoft.AspNetCore.Mvc.Rendering;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.BusinessLogic.Abstractions.Services.ClientInfoService
{
    public interface IAccessGroupSelectListsService
    {
        Task<List<GalmeRo.Common.Models.Entities.AgentGroup>> GetAgentGroupsAsync();
        Task<List<GalmeRo.Common.Models.Entities.RpaProject>> GetProjectsAsync();
        Task<List<GalmeRo.Common.Models.Entities.RpaParameter>> GetRpaParametersAsync();
        Task<List<GalmeRo.Common.Models.Entities.WorkQueue>> GetWorkQueuesAsync();
    }
}
