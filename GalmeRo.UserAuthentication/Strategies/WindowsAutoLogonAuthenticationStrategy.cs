/*
 * Auto-logon strategy that identifies the caller by Windows SID through the Negotiate scheme and
 * matches it to an "Active Directory" external login. A missing request or missing SID produces a
 * challenge on Negotiate, and a SID with no matching user gives NotFound. A matched user is
 * returned as already authenticated, so no password step follows.
 */
using System.Security.Claims;
using System.Security.Principal;

using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;

using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Abstractions.Auth;
using GalmeRo.Common.Enums;
using GalmeRo.UserAuthentication.Core;
using GalmeRo.UserAuthentication.Core.Models.StepResults;
using GalmeRo.Infrastructure.UserAuth;
using GalmeRo.Common.UserAuth;

namespace GalmeRo.UserAuthentication.Strategies;

public sealed class WindowsAutoLogonAuthenticationStrategy(
    IUserReadService userReadService,
    SecurityConfiguration securityConfiguration,
    IHttpContextAccessor httpContextAccessor) : IAuthenticationStrategy
{
    /// <summary>
    /// Claim type searched before ClaimTypes.PrimarySid when the principal is not an authenticated
    /// WindowsIdentity.
    /// </summary>
    private const string PrimarySidClaimType = "http://schemas.microsoft.com/ws/2008/06/identity/claims/primarysid";

    public AuthenticationMethod Method => AuthenticationMethod.WindowsAutoLogon;
    public bool RequiresCredentials => false;
    public bool AutoLogon => true;

    public Task<bool> IsAvailableAsync()
        => Task.FromResult(securityConfiguration.WindowsAutoLogon);

    public async Task<ResolveUserResult> ResolveUserAsync(AuthenticationContext context)
    {
        var httpContext = httpContextAccessor.HttpContext;
        if (httpContext is null)
            return ResolveUserResult.ChallengeRequired("Negotiate");

        var sid = await TryGetWindowsSidAsync(httpContext);
        if (string.IsNullOrEmpty(sid))
            return ResolveUserResult.ChallengeRequired("Negotiate");

        var user = await userReadService.FindByLoginAsync("Active Directory", sid);
        if (user is not null)
        {
            return ResolveUserResult.FoundAndAuthenticated(
                user,
                new AuthenticationPipelineStepStateResult(
                    Core.Enums.AuthenticationPipelineStepState.ResolveUserAuthenticated,
                    "Windows identity matched an existing MasterApp user."));
        }

        return ResolveUserResult.NotFound();
    }

    public Task<AuthStrategyResult> ExternalAuthenticateAsync(MasterAppUser user, AuthenticationContext context)
        => Task.FromResult(AuthStrategyResult.NotRequired(user));

    private static async Task<string?> TryGetWindowsSidAsync(HttpContext httpContext)
    {
        // The Negotiate result is preferred. If it fails, the principal already attached to the
        // request is inspected instead.
        var windowsIdentity = await httpContext.AuthenticateAsync("Negotiate");
        if (windowsIdentity.Succeeded)
            return TryGetWindowsSid(windowsIdentity.Principal);

        return TryGetWindowsSid(httpContext.User);
    }

    private static string? TryGetWindowsSid(ClaimsPrincipal? principal)
    {
        // An authenticated WindowsIdentity supplies the SID directly. Any other principal is
        // searched by claims, trying PrimarySidClaimType first and then ClaimTypes.PrimarySid. A
        // null principal yields null, which leads to a challenge.
        if (principal?.Identity is WindowsIdentity { IsAuthenticated: true } windowsIdentity)
            return windowsIdentity.User?.Value;

        return principal?.FindFirst(PrimarySidClaimType)?.Value
            ?? principal?.FindFirst(ClaimTypes.PrimarySid)?.Value;
    }
}
