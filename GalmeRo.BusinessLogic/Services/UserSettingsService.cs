/*
 * Keeps per-user menu and navigation preferences, one UserSettings row per UserId, with a read, an
 * insert-or-update and a delete. Writes run inside RunInTransactionAsync and call CommitAsync
 * themselves before the delegate returns.
 */
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Common;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.UserAuth;
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;

namespace GalmeRo.BusinessLogic.Services;

public class UserSettingsService : IUserSettingsService
{
    private readonly IMasterDatabaseFactory _databaseFactory;

    public UserSettingsService(
        IMasterDatabaseFactory databaseFactory)
    {
        _databaseFactory = databaseFactory;
    }

    public async Task<UserSettings> GetUserSettingsAsync(Guid userId)
    {
        // Passes SystemMasterUser.Create() as customUser for this read and returns the first row
        // whose UserId matches.
        var settings = await _databaseFactory.QuerySingleAsync<UserSettings>(async us =>
        {
            return await us.FirstOrDefaultAsync(f => f.UserId == userId);
        }, customUser: SystemMasterUser.Create());
        
        return settings;
    }

    public async Task<UserSettings> AddOrUpdateAsync(UserSettings userSettings)
    {
        return await _databaseFactory.RunInTransactionAsync(async db =>
        {
            // The row is found by UserId, not by the entity key, so the incoming object's own key
            // plays no part when a row already exists.
            var existingUserSettings = await db.FindAsync<UserSettings>(f => f.UserId == userSettings.UserId);

            if (existingUserSettings == null)
            {
                db.Insert(userSettings);
            }
            else
            {
                // Update only the fields relevant to user settings
                existingUserSettings.ShowAgentSubmenu = userSettings.ShowAgentSubmenu;
                existingUserSettings.ShowTaskSubmenu = userSettings.ShowTaskSubmenu;
                existingUserSettings.ShowBpmSubmenu = userSettings.ShowBpmSubmenu;
                existingUserSettings.ShowIdpSubmenu = userSettings.ShowIdpSubmenu;
                existingUserSettings.ShowRobotLicenseSubmenu = userSettings.ShowRobotLicenseSubmenu;
                existingUserSettings.NavBarCollapsed = userSettings.NavBarCollapsed;
            }

            await db.CommitAsync();
            // The caller's object is returned, not the tracked row. After an update, every field
            // other than the six copied flags therefore reflects the input, not the database.
            return userSettings;
        });
    }

    public async Task RemoveAsync(Guid userId)
    {
        await _databaseFactory.RunInTransactionAsync(async db =>
        {
            var existingUserSettings = await db.FindAsync<UserSettings>(f => f.UserId == userId);
            // Removing settings that do not exist does nothing, but the commit still runs.
            if (existingUserSettings != null)
            {
                db.Remove(existingUserSettings);
            }

            await db.CommitAsync();
        });
    }
}
