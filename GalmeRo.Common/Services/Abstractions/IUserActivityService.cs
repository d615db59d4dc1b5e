/*
 * Tracks user activity by user id: last-action updates, inactivity checks, a last activity time
 * that may be null, and an active-user count.
 */
using System;
using System.Threading.Tasks;

namespace GalmeRo.Common.Services.Abstractions;

public interface IUserActivityService
{
    Task<bool> IsUserInactiveAsync(string userId);

    Task UpdateUserLastActionAsync(string userId);

    Task SaveUsers();

    Task<int> GetActiveUserAsync(int activePeriod = 0);

    Task<DateTime?> GetLastActivityAsync(string userId);
}
