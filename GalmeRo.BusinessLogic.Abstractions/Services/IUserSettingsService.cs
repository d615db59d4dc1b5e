/*
 * Reads, adds or updates, and removes per-user settings keyed by the user's Guid; reads return
 * nullable UserSettings.
 */
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.BusinessLogic.Abstractions.Services
{
    public interface IUserSettingsService
    {
        Task<UserSettings?> GetUserSettingsAsync(Guid userId);
        Task<UserSettings> AddOrUpdateAsync(UserSettings userSettings);
        Task RemoveAsync(Guid userId);
    }
}
