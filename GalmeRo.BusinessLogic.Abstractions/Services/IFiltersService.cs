/*
 * Declares lookup lists of id-title pairs for filter controls, covering agents, hosts, queues,
 * licenses, dependencies, users, workflows and more. Most members take a search term plus an
 * optional long id. Several take a string id instead, and the user and role lists return
 * TextIdTitlePair.
 */
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Identity;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GalmeRo.BusinessLogic.Abstractions.Services
{
    public interface IFiltersService
    {
        Task<List<IdTitlePair>> ListAgentsAsync(string searchTerm, long? id);

        /// <summary>
        /// The id here is int?, unlike the long? used by the neighbouring lists.
        /// </summary>
        Task<List<IdTitlePair>> ListAgentGroupsAsync(string searchTerm, int? id);

        Task<List<IdTitlePair>> ListHostsAsync(string searchTerm, long? id);

        Task<List<IdTitlePair>> ListWorkDefinitionsAsync(string searchTerm, long? id);

        /// <summary>
        /// Also receives an IMasterUser; no other member here takes a user.
        /// </summary>
        Task<List<IdTitlePair>> ListAccessGroupsAsync(string searchTerm, long? id, IMasterUser user);
        Task<List<IdTitlePair>> ListLicensesAsync(string searchTerm, long? id);

        Task<List<IdTitlePair>> ListProjectsAsync(string searchTerm, long? id);

        Task<List<IdTitlePair>> ListWorkQueuesAsync(string searchTerm, long? id);

        /// <summary>
        /// Takes an extra nullable dependencyId beside the search term and id; the dependency
        /// author and tag lookups and both NuGet lookups share this shape.
        /// </summary>
        Task<List<IdTitlePair>> ListDependencyLicenseAsync(string searchTerm, long? id, long? dependencyId);

        Task<List<IdTitlePair>> ListDependencyAuthorAsync(string searchTerm, long? id, long? dependencyId);

        Task<List<IdTitlePair>> ListDependencyTagAsync(string searchTerm, long? id, long? dependencyId);

        Task<List<IdTitlePair>> ListDataQueuesAsync(string searchTerm, long? id);

        Task<List<IdTitlePair>> ListScheduleTypesAsync(string searchTerm, long? id);

        Task<List<IdTitlePair>> ListDataAsync(string searchTerm, long? id);

        /// <summary>
        /// Returns TextIdTitlePair with a string id.
        /// </summary>
        Task<List<TextIdTitlePair>> ListUserRolesAsync(string searchTerm, string id);

        /// <summary>
        /// Takes a string id but returns IdTitlePair.
        /// </summary>
        Task<List<IdTitlePair>> ListUserGroupsAsync(string searchTerm, string id);

        /// <summary>
        /// Takes a string id but returns IdTitlePair.
        /// </summary>
        Task<List<IdTitlePair>> ListIsFreeAsync(string searchTerm, string id);

        Task<List<TextIdTitlePair>> ListUserAsync(string searchTerm, string id);

        Task<List<TextIdTitlePair>> ListUsersAsync(string searchTerm, string id);

        /// <summary>
        /// Takes a string id but returns IdTitlePair.
        /// </summary>
        Task<List<IdTitlePair>> ListLicenseStatusAsync(string searchTerm, string id);

        /// <summary>
        /// Takes no search term or id; it is the only member without parameters.
        /// </summary>
        Task<List<IdTitlePair>> ListRpaProjectTemplateAsync();

        /// <summary>
        /// Takes a string id but returns IdTitlePair.
        /// </summary>
        Task<List<IdTitlePair>> ListWorkflowStartTypeAsync(string searchTerm, string id);

        Task<List<IdTitlePair>> ListWorkflowSchemaAsync(string searchTerm, long? id);

        Task<List<IdTitlePair>> ListNugetAuthorAsync(string searchTerm, long? id, long? dependencyId);
        Task<List<IdTitlePair>> ListNugetTagAsync(string searchTerm, long? id, long? dependencyId);

        Task<List<IdTitlePair>> ListEventSubscriptionsAsync(string searchTerm, long? id);
    }
}
