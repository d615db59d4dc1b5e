/*
 * Declares asynchronous lookups returning item lists for agents, hosts, data and competitive
 * licenses, with secrets optionally hidden.
 */
using GalmeRo.BusinessLogic.Abstractions.Models;

namespace GalmeRo.BusinessLogic.Abstractions.Services
{
    public interface ISelectListService
    {
        Task<List<SelectItem>> ListAgents();
        Task<List<SelectItem>> ListHosts();
        Task<List<DataItem>> ListData(bool hideSecrets);
        Task<List<SelectItem>> ListCompetitiveLicenses();
    }
}
