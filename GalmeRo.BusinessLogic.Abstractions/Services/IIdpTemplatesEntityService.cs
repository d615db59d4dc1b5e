using System.Collections.Generic;
using System.Threading.Tasks;
using GalmeRo.BusinessLogic.Abstractions.Models;
using GalmeRo.Common.Models.Idp.Entities;
using GalmeRo.Common.Models.Idp.BusinessLogic;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.ViewModels.Lists;

namespace GalmeRo.BusinessLogic.Abstractions.Services
{
    public interface IIdpTemplatesEntityService
    {
        /// <summary>
        /// Get template entry from database by name.
        /// </summary>
        Task<IdpTemplate> GetByNameAsync(string name);

        /// <summary>
        /// Save new template entry into database.
        /// </summary>
        Task<IdpTemplate> CreateAsync(IdpTemplateModel model);

        /// <summary>
        /// Gets template by id.
        /// </summary>
        /// <param name="id">Template id.</param>
        Task<IdpTemplate> GetByIdAsync(long id);

        /// <summary>
        /// Checks if template id is used in a process.
        /// </summary>
        /// <param name="id">Template id.</param>
        /// <returns>True if in use; false if not</returns>
        Task<bool> UsingInProcessAsync(long id);

        /// <summary>
        /// Counts the number of samples belonging to a template.
        /// </summary>
        /// <param name="id">Template id.</param>
        /// <returns>Number of samples</returns>
        Task<int> CountSamplesAsync(long id);

        /// <summary>
        /// Edits a template.
        /// </summary>
        /// <param name="model">Template model to be edited.</param>
        Task<IdpTemplate> UpdateAsync(IdpTemplateModel model);

        /// <summary>
        /// Deletes a template from the database.
        /// </summary>
        /// <param name="id">ID to be deleted.</param>
        Task DeleteAsync(long id);

        /// <summary>
        /// Returns all templates with no filtering or paging.
        /// </summary>
        Task<List<IdpTemplate>> ListAsync();
    }
}
