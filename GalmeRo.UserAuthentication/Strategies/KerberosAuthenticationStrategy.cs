/*
 * Auto-logon strategy that takes the caller's identity from the "KerberosAuthentication" scheme on
 * the current request, with no password. When that scheme yields a name that maps to a known user,
 * ResolveUserAsync returns Found. Otherwise it asks the caller to challenge on the same scheme.
 */
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;

using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Abstractions.Auth;
using GalmeRo.Common.Enums;
using GalmeRo.UserAuthentication.Core;
using GalmeRo.UserAuthentication.Core.Models.StepResults;

using GalmeRo.Common.UserAuth;

namespace GalmeRo.UserAuthentication.Strategies;

public sealed class KerberosAuthenticationStrategy(
    IUserReadService userReadService,
    IActiveDirectorySettingsService activeDirectorySettingsService,
    IHttpContextAccessor httpContextAccessor) : IAuthenticationStrategy
{
    public AuthenticationMethod Method => AuthenticationMethod.Kerberos;
    public bool RequiresCredentials => false;
    public bool AutoLogon => true;

    public async Task<bool> IsAvailableAsync()
        => await activeDirectorySettingsService.IsKerberosEnabled();

    public async Task<ResolveUserResult> ResolveUserAsync(AuthenticationContext context)
    {
        var externalLogin = await GetExternalLoginAsync(httpContextAccessor.HttpContext);

        if (!string.IsNullOrEmpty(externalLogin))
        {
            var user = await FindUserByKerberosNameAsync(externalLogin);
            if (user is not null)
                return ResolveUserResult.Found(user);
        }

        // Reached both when no name was produced and when a name matched no user, so an unknown
        // Kerberos principal also leads to a challenge rather than NotFound.
        return ResolveUserResult.ChallengeRequired("KerberosAuthentication");
    }

    public Task<AuthStrategyResult> ExternalAuthenticateAsync(MasterAppUser user, AuthenticationContext context)
        => Task.FromResult(AuthStrategyResult.NotRequired(user));

    private static async Task<string> GetExternalLoginAsync(HttpContext? httpContext)
    {
        // Having no current request is treated the same as a failed authentication.
        if (httpContext is null)
            return string.Empty;

        var result = await httpContext.AuthenticateAsync("KerberosAuthentication");
        if (result.Succeeded)
            return result.Principal?.Identity?.Name ?? string.Empty;

        return string.Empty;
    }

    private async Task<MasterAppUser?> FindUserByKerberosNameAsync(string identityName)
    {
        // Example: "alice@REALM" splits into ["alice", "REALM"], giving "alice" and "REALM\alice".
        // Lookups then run in order: Kerberos login by "REALM\alice", Kerberos login by "alice",
        // and finally user name "alice". A name without "@" skips the first lookup. With several
        // "@" signs, only the first and last parts are used.
        var nameParts = identityName.Split("@");
        var kerberosIdentityName = nameParts.First();

        var domainUsername = nameParts.Length > 1 ? nameParts.Last() + "\\" + nameParts.First() : null;
        return (domainUsername is not null ? await userReadService.FindByLoginAsync("Kerberos", domainUsername) : null)
            ?? await userReadService.FindByLoginAsync("Kerberos", kerberosIdentityName)
            ?? await userReadService.FindByNameAsync(kerberosIdentityName);
    }
}
