/*
 * Searches and authenticates directory accounts through
 * System.DirectoryServices.AccountManagement, using a domain context when Active Directory is
 * enabled and reachable and the local machine context otherwise. Settings are loaded once from the
 * settings service and cached with the PrincipalContext in instance fields; InvalidateCache clears
 * both so the next call reloads them. Public methods first call EnsureInitializedAsync, which
 * builds the context only on Windows, then run the blocking directory queries inside Task.Run.
 * Results use the domain\account form built from user principal names or distinguished names, and
 * SIDs serve as provider keys.
 */
using System.DirectoryServices.AccountManagement;
using System.Runtime.InteropServices;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Infrastructure.UserAuth;

public class ActiveDirectoryProvider : IAdProvider
{
    private readonly IActiveDirectorySettingsService _activeDirectorySettingsService;
    private PrincipalContext _principalContext = default!;
    private ActiveDirectorySettings _settings = default!;

    public ActiveDirectoryProvider(IActiveDirectorySettingsService activeDirectorySettingsService)
    {
        _activeDirectorySettingsService = activeDirectorySettingsService;
    }

    public async Task<bool> RequireFullAdUserNameAsync()
    {
        var settings = await GetSettingsAsync();
        return settings.RequireFullAdUserName;
    }

    /// <summary>
    /// Disposes the cached context and drops both caches so the next call re-reads settings and
    /// builds a new context.
    /// </summary>
    public void InvalidateCache()
    {
        _principalContext?.Dispose();
        _principalContext = null!;

        _settings = null!;
    }

    private async Task<ActiveDirectorySettings> GetSettingsAsync()
    {
        if (_settings is not null) return _settings;
        // Settings whose decryption failed are dropped before parsing, so Parse never receives
        // their values.
        var settingValues = (await _activeDirectorySettingsService.GetSettingsDictAsync())
            .Where(s => s.Value.DecryptionException == null)
            .ToDictionary(k => k.Key, v => v.Value.Setting.Value);
        return _settings = ActiveDirectorySettings.Parse(settingValues);
    }


    private async Task EnsureInitializedAsync()
    {
        // On non-Windows no context is ever assigned, so this check never returns early there and
        // only the cached settings load happens.
        if (_principalContext is not null) return;
        var settings = await GetSettingsAsync();

        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            ContextType currentContenxt = ContextType.Domain;
            bool isDomainValid = false;
            if (settings.ActiveDirectoryEnabled)
            {
                try
                {
                    _principalContext = new PrincipalContext(currentContenxt);
                    // Reading ConnectedServer makes the context contact a domain controller, so a
                    // missing or unreachable domain throws here and drops to the machine context.
                    _ = _principalContext.ConnectedServer;
                    isDomainValid = true;
                }
                catch
                {
                    currentContenxt = ContextType.Machine;
                }
            }
            else
            {
                currentContenxt = ContextType.Machine;
            }

            // Reached when AD is disabled or the domain probe failed; the machine context replaces
            // whatever was assigned above.
            if (!isDomainValid)
                _principalContext = new PrincipalContext(currentContenxt);
        }
    }

    public async Task<Dictionary<string, string>?> GetActiveDirectoryUsersAsync(string? filterString = null)
    {
        await EnsureInitializedAsync();

        // Null or empty lists every account; otherwise the text is matched anywhere in the account
        // name, so ann becomes *ann*.
        if (string.IsNullOrEmpty(filterString))
        {
            filterString = "*";
        }
        else
        {
            filterString = "*" + filterString + "*";
        }

        return await Task.Run(() =>
        {
            using var userPrincipal = new UserPrincipal(_principalContext);
            userPrincipal.SamAccountName = filterString;
            using PrincipalSearcher pSearcher = new(userPrincipal);
            var results = pSearcher.FindAll();
            return results.ToDictionary(
                d => d.Sid.Value,
                d =>
                {
                    var domain = d.UserPrincipalName?.Contains("@") == true ? d.UserPrincipalName.Split("@").Last() : null;
                    return domain == null ? d.SamAccountName ?? "" : domain + "\\" + d.SamAccountName;
                });
        });
    }

    public async Task<List<string>?> GetAdGroupsAsync(string? filter)
    {
        await EnsureInitializedAsync();
        if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) return new List<string>();
        filter = string.IsNullOrEmpty(filter) ? "*" : "*" + filter + "*";

        return await Task.Run(() =>
        {
            using GroupPrincipal group = new GroupPrincipal(_principalContext, filter);
            using PrincipalSearcher search = new(group);
            PrincipalSearchResult<Principal> groups = search.FindAll();
            // Groups with a distinguished name are returned as domain\name via GetFullAdName,
            // others by their plain Name.
            return groups.Select(group =>
            {
                return group.DistinguishedName != null
                    ? GetFullAdName(group.DistinguishedName)
                    : group.Name;
            }).ToList();
        });
    }

    public async Task<List<string>?> GetActiveDirectoryUsersByGroupAsync(string? group)
    {
        await EnsureInitializedAsync();
        if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) return new List<string>();
        return await Task.Run(() =>
        {
            using GroupPrincipal? groupPrincipal = GroupPrincipal.FindByIdentity(_principalContext, IdentityType.Name, group!);
            if (groupPrincipal == null)
                return new List<string>();

            return groupPrincipal.GetMembers().Select((p) => p.UserPrincipalName)
                .OfType<string>()
                .Where(s => s.Contains('@'))
                .ToList()
                .Select(s => string.Concat(s.AsSpan(s.IndexOf('@') + 1), "\\".AsSpan(), s.AsSpan(0, s.IndexOf('@'))))
                .ToList();
        });
    }

    public async Task<string?> GetAdUserProviderKeyAsync(string? userName)
    {
        if (string.IsNullOrEmpty(userName))
            return null;

        // Only the part after the last backslash is searched, so corp\jdoe is looked up as jdoe.
        if (userName.Contains("\\"))
        {
            userName = userName.Split("\\").Last();
        }

        var allUsersInActiveDirectory = await GetActiveDirectoryUsersAsync(userName);
        // Returns the SID of the wildcard match whose account name equals the given text exactly.
        return allUsersInActiveDirectory?.FirstOrDefault(u => u.Value.Split('\\').Last().Equals(userName, StringComparison.OrdinalIgnoreCase)).Key;
    }

    public async Task<string?> CheckIfAdUserExistsAsync(string? userName)
    {
        var allUsersInActiveDirectory = await GetActiveDirectoryUsersAsync(userName);
        // Matches either the whole domain\account value or just its account part, ignoring case;
        // with no match FirstOrDefault yields a default pair whose Key is null.
        return allUsersInActiveDirectory?.FirstOrDefault(u => u.Value.Equals(userName, StringComparison.OrdinalIgnoreCase)
            || u.Value.Split('\\').Last().Equals(userName, StringComparison.OrdinalIgnoreCase)).Key;
    }

    public async Task<LdapAuth> ValidAsync(string userName, string password)
    {
        await EnsureInitializedAsync();

        var result = new LdapAuth();

        try
        {
            // A qualified name is accepted only when its domain part equals the computer's domain
            // name, or the machine name when the computer has no domain; any other prefix returns
            // an unauthenticated result.
            if (userName.Contains("\\"))
            {
                var targetedDomain = userName.Split("\\");
                string? activeDomain = null;
                try
                {
                    activeDomain = System.DirectoryServices.ActiveDirectory.Domain.GetComputerDomain().Name;
                }
                catch
                {
                    activeDomain = Environment.MachineName;
                }

                if (!targetedDomain.First().Equals(activeDomain, StringComparison.OrdinalIgnoreCase))
                    return result;
                else
                    userName = userName.Split("\\").Last();
            }

            // After the password check, the account is looked up by account name to read its SID
            // as the provider key; if that lookup finds nothing, the result stays unauthenticated.
            if (_principalContext.ValidateCredentials(userName, password))
            {
                var userPrincipal = UserPrincipal.FindByIdentity(_principalContext, IdentityType.SamAccountName, userName);
                if (userPrincipal is not null)
                {
                    result.Authenticated = true;
                    result.ProviderKey = userPrincipal.Sid.ToString();
                    return result;
                }
            }
        }
        catch
        {
            // Any exception, including one from a null context on non-Windows, yields the default
            // unauthenticated result.
            return result;
        }

        return result;
    }

    private string GetFullAdName(string distinguishedName)
    {
        // Example: CN=Sales,OU=Groups,DC=corp,DC=local becomes corp.local\Sales; OU parts are
        // ignored and the first CN wins.
        var components = distinguishedName.Split(',');

        var cn = components.FirstOrDefault(p => p.Trim().StartsWith("CN=", StringComparison.OrdinalIgnoreCase))?
            .Split('=')[1];

        var dc = string.Join(".", components
            .Where(p => p.Trim().StartsWith("DC=", StringComparison.OrdinalIgnoreCase))
            .Select(p => p.Split('=')[1]));

        return $@"{dc}\{cn}";
    }
}
