/*
 * Tracks each user's last action as a formatted timestamp string in one Redis hash keyed by user
 * id, taking the current time from the injected provider. The inactivity check, the active-user
 * count and the last-activity lookup all parse these strings back. So the format written in
 * UpdateUserLastActionAsync must stay one that DateTimeHelper.Parse accepts. A user with no entry
 * is treated as active and is given an entry stamped now.
 */
using GalmeRo.Infrastructure.UserAuth;
using StackExchange.Redis;
using GalmeRo.Common.Helpers;
using GalmeRo.Common.Services.Abstractions;

namespace GalmeRo.BusinessLogic.Services.UserActivity;

public class UserActivityRedisService : IUserActivityService
{
    private const string databasePath = "user-activity";
    private readonly IDatabaseAsync _redis;
    private readonly SecurityConfiguration _securityConfig;
    private readonly global::Master.Common.IDateTimeProvider _dateTimeProvider;

    public UserActivityRedisService(
        IConnectionMultiplexer muxer,
        SecurityConfiguration securityConfig,
        global::Master.Common.IDateTimeProvider dateTimeProvider)
    {
        _redis = muxer.GetDatabase();
        _securityConfig = securityConfig;
        _dateTimeProvider = dateTimeProvider;
    }

    public async Task<bool> IsUserInactiveAsync(string userId)
    {
        // A null id is mapped to the empty-string field.
        var current = await _redis.HashGetAsync(databasePath, userId ?? "");
        if (current.HasValue)
        {
            // An InactiveDays of zero or less turns the check off. With InactiveDays 30, a last
            // action at time T counts as inactive only once now passes T plus 30 days.
            if (_securityConfig.InactiveDays > 0)
                if (DateTimeHelper.Parse(current.ToString()).AddDays(_securityConfig.InactiveDays) < _dateTimeProvider.Now)
                    return true;

            return false;
        }

        // Stamping a first-seen user starts their inactivity window from this check.
        await UpdateUserLastActionAsync(userId);

        return false;
    }

    public async Task UpdateUserLastActionAsync(string userId)
    {
        var currentTimeStamp = _dateTimeProvider.Now.ToString("dd.MM.yyyy HH:mm:ss");
        await _redis.HashSetAsync(databasePath, userId ?? "", currentTimeStamp.ToString());
    }

    /// <summary>
    /// Redis writes are applied immediately, so there is nothing to flush.
    /// </summary>
    public Task SaveUsers() => Task.CompletedTask;

    public async Task<int> GetActiveUserAsync(int activePeriod = 0)
    {
        var entries = await _redis.HashGetAllAsync(databasePath);

        // activePeriod is in minutes, and 0 counts every stored user. With activePeriod 15, only
        // entries later than now minus 15 minutes are counted.
        if (activePeriod == 0)
            return entries.Length;

        return entries.Count(x => DateTimeHelper.Parse((string)x.Value) > _dateTimeProvider.Now.AddMinutes(-activePeriod));
    }

    public async Task<DateTime?> GetLastActivityAsync(string userId)
    {
        var current = await _redis.HashGetAsync(databasePath, userId ?? "");
        if (!current.HasValue) return null;

        return DateTimeHelper.Parse(current.ToString());
    }
}
