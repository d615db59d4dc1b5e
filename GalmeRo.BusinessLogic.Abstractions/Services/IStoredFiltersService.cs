/*
 * Keeps saved filter sets per list name and user. Sets can be listed, fetched by id, saved, marked
 * as favorite and deleted.
 */
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Identity;
using GalmeRo.Common.ViewModels;

namespace GalmeRo.BusinessLogic.Abstractions.Services
{
    public interface IStoredFiltersService
    {
        /// <summary>
        /// List, GetById and Update each take FilterSettingsViewModel field definitions alongside
        /// the filter data.
        /// </summary>
        Task<List<StoredFilterSetModel>> List(string listName, FilterSettingsViewModel fieldDefinitions, IMasterUser user);
        Task<StoredFilterSetModel?> GetById(long id, FilterSettingsViewModel fieldDefinitions);
        /// <summary>
        /// Update returns the saved set's long id.
        /// </summary>
        Task<long> Update(StoredFilterSetModel filterSet, FilterSettingsViewModel fieldDefinitions, IMasterUser user);
        Task ToggleFavoriteStatus(long id, bool isFavorite);
        Task Delete(long filterSetId);
    }
}
