/*
 * Maps directory group membership onto application users. For every group the user-groups service
 * reports, it asks the active directory provider for the group's member logins and matches them
 * against the logins from the claim service. It then hands the matching user keys to the users
 * service for that group. All groups are processed concurrently, and an exception from any step is
 * logged and turns the result into false.
 */
using Microsoft.Extensions.Logging;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Services.Abstractions;
using GalmeRo.Infrastructure.UserAuth;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace GalmeRo.BusinessLogic.Services;

public class ActiveDirectoryGroupsSynchronizer : IActiveDirectoryGroupsSynchronizer
{
    private readonly LdapProvider _ldapProvider;
    private readonly ActiveDirectoryProvider _adProvider;
    private readonly IUserGroupsService _userGroupsService;
    private readonly IUsersService _usersService;
    private readonly IClaimService _claimService;
    private readonly ILogger<ActiveDirectoryGroupsSynchronizer> _logger;

    public ActiveDirectoryGroupsSynchronizer(ActiveDirectoryProvider adProvider,
        LdapProvider ldapProvider,
        IUserGroupsService userGroupsService,
        IUsersService usersService,
        IClaimService claimService,
        ILogger<ActiveDirectoryGroupsSynchronizer> logger)
    {
        _ldapProvider = ldapProvider;
        _adProvider = adProvider;
        _userGroupsService = userGroupsService;
        _usersService = usersService;
        _claimService = claimService;
        _logger = logger;
    }

    /// <summary>
    /// Prioritize LDAP users if both providers are enabled (LDAP and AD cognitive dissonance)
    /// </summary>
    private async Task<IAdProvider> GetActiveProviderAsync()
        => await _ldapProvider.IsEnabledAsync()
            ? _ldapProvider
            : _adProvider;

    public async Task<bool> SynchronizeGroupsAsync()
    {
        try
        {
            // Fetched once and shared read-only by every group's task; each pair is matched by its
            // Value (the login) and yields its Key.
            var evvivioAdLogins = await _claimService.GetActiveDirectoryLoginsAsync();
            var provider = await GetActiveProviderAsync();
            // Select is lazy, so the per-group tasks start only when Task.WhenAll enumerates them,
            // and they then run concurrently.
            var tasks = (await _userGroupsService.GetAdUserGroupsAsync()).Select(async adGroup =>
            {
                var adGroupUsers = await provider.GetActiveDirectoryUsersByGroupAsync(adGroup.Name);

                // Find evvivio users in AD group
                var evvivioUsersInAdGroup = evvivioAdLogins
                    .Where(p => adGroupUsers.Contains(p.Value, StringComparer.OrdinalIgnoreCase))
                    .Select(p => p.Key)
                    .ToList();

                if (!await provider.RequireFullAdUserNameAsync())
                {
                    // Find evvivio users in AD group, with stripped off AD domain name (if not required by config)
                    var adGroupCnOnlyUsers = adGroupUsers
                        .Select(s => s.Contains("\\") ? s.Split("\\").LastOrDefault() : s)
                        .ToList();

                    var adPartialNameMatchedEvvivioUsersInAdGroup = evvivioAdLogins
                        .Where(p => adGroupCnOnlyUsers.Contains(p.Value, StringComparer.OrdinalIgnoreCase))
                        .Select(p => p.Key)
                        .ToList();

                    evvivioUsersInAdGroup.AddRange(adPartialNameMatchedEvvivioUsersInAdGroup);
                }

                // Called for every group, including with an empty list when no logins match.
                await _usersService.UpdateUserGroupAsync(evvivioUsersInAdGroup, adGroup.Id);
            });

            await Task.WhenAll(tasks);

            return true;
        }
        catch (Exception e)
        {
            // A failure in any group, including one from the provider or the update call, makes
            // the whole run report false.
            _logger.LogError($"Error during AD synchronization: {e}");

            return false;
        }
    }
}
