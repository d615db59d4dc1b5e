/*
 * Tracks each user's last action, in UTC, in an in-memory dictionary. The dictionary is loaded
 * from the database at construction and written back only when SaveUsers runs. Activity recorded
 * after the last SaveUsers is lost if the process stops. SaveUsers upserts one row per tracked
 * user in a transaction, matching rows by identity user id.
 */
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Services.Abstractions;
using GalmeRo.Infrastructure.UserAuth;
using Microsoft.EntityFrameworkCore;
using System.Collections.Concurrent;

namespace GalmeRo.BusinessLogic.Services.UserActivity;

public class UserActivitySingleNodeService : IUserActivityService
{
    private readonly ConcurrentDictionary<string, DateTime> _usersActivityDict = new();
    
    private readonly SecurityConfiguration _securityConfig;
    private readonly IMasterDatabaseFactory _databaseFactory;

    public UserActivitySingleNodeService(
        SecurityConfiguration securityConfig,
        IMasterDatabaseFactory databaseFactory
    )
    {
        _securityConfig = securityConfig;
        _databaseFactory = databaseFactory;
        // The constructor blocks until the load finishes, so the dictionary is filled before any
        // method can read it.
        LoadUsersActivityFromDb().Wait();
    }

    public async Task<bool> IsUserInactiveAsync(string userId)
    {
        if (_usersActivityDict.TryGetValue(userId, out var lastUserTimestamp))
        {
            // With InactiveDays 90 and a stamp 100 days old, the limit falls 10 days in the past,
            // so the user is reported inactive.
            var newUserTimestamp = lastUserTimestamp.AddDays(_securityConfig.InactiveDays);
            var currentTimestamp = DateTime.UtcNow;

            if (newUserTimestamp < currentTimestamp)
                return true;

            return false;
        }
        
        // An unknown user is stamped now and reported active.
        await UpdateUserLastActionAsync(userId);
        
        return false;
    }

    public Task UpdateUserLastActionAsync(string userId)
    {
        var currentTimeStamp = DateTime.UtcNow;
        // Both the add path and the update path store the same captured time.
        _usersActivityDict.AddOrUpdate(userId, (_) => currentTimeStamp, (_, _) => currentTimeStamp);
        return Task.CompletedTask;
    }

    public async Task SaveUsers()
    {
        await _databaseFactory.RunInTransactionAsync(async database =>
        {
            // All rows are read once and then matched in memory. Find is a linear search, so the
            // cost grows with users times rows.
            var dbState = await _databaseFactory.RunCustomQueryAsync<UserActivityCustomQueryResultItem, List<UserActivityCustomQueryResultItem>>(async queryProvider => await queryProvider.Query().ToListAsync());

            foreach (var (userId, userLastActivity) in _usersActivityDict)
            {
                var dbEntry = dbState.Find(ua => ua.IdentityUserId == userId);

                if (dbEntry != null)
                {
                    dbEntry.LastActivity = userLastActivity;
                    // The update reuses the row's existing Id, so that row is overwritten rather
                    // than duplicated.
                    database.Update(new GalmeRo.Common.Models.Entities.UserActivity
                    {
                        Id = dbEntry.Id,
                        IdentityUserId = dbEntry.IdentityUserId,
                        LastActivity = dbEntry.LastActivity
                    });
                }
                else
                {
                    // A user with no row gets a new one, and the Id is not set here.
                    database.Insert(new GalmeRo.Common.Models.Entities.UserActivity
                    {
                        IdentityUserId = userId,
                        LastActivity = userLastActivity
                    });
                }
            }
                
            // Nothing reaches the database until this commit.
            await database.CommitAsync();
        });
    }


    private async Task LoadUsersActivityFromDb()
    {
        var dbState = await _databaseFactory.RunCustomQueryAsync<UserActivityCustomQueryResultItem, List<UserActivityCustomQueryResultItem>>
            (async queryProvider => await queryProvider.Query().ToListAsync());

        // If several rows share one user id, TryAdd keeps the first one read.
        foreach (var user in dbState)
            _usersActivityDict.TryAdd(user.IdentityUserId, user.LastActivity);
    }

    /// <summary>
    /// activePeriod is in minutes, and 0 counts all tracked users, including any not yet saved.
    /// </summary>
    public Task<int> GetActiveUserAsync(int activePeriod = 0)
        => Task.FromResult(activePeriod == 0
            ? _usersActivityDict.Count
            : _usersActivityDict.Count(x => x.Value >= DateTime.UtcNow.AddMinutes(-activePeriod)));

    public Task<DateTime?> GetLastActivityAsync(string userId)
        => Task.FromResult(_usersActivityDict.TryGetValue(userId, out var lastActivity)
            ? lastActivity
            : (DateTime?)null);
}
