/*
 * Identifies and signs in users through an external OpenID provider rather than with entered
 * credentials. The external sign-in result is read from the Identity external cookie scheme, and
 * its NameIdentifier claim becomes the login key paired with
 * OpenIdAuthenticationTicketHandler.LOGIN_PROVIDER_NAME. ResolveUserAsync uses that key to find
 * the user, or asks for an "oauth" challenge when there is no key. ExternalAuthenticateAsync uses
 * the same key to complete the application sign-in, and both methods read the key afresh from the
 * current HttpContext.
 */
using GalmeRo.BusinessLogic.Abstractions.Auth;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Constants;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Services.Abstractions;
using GalmeRo.Common.UserAuth;
using GalmeRo.UserAuthentication.Core;
using GalmeRo.UserAuthentication.Core.Models.StepResults;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using GalmeRo.Common.Models;

namespace GalmeRo.UserAuthentication.Strategies.OpenId;

public sealed class OpenIdAuthenticationStrategy : IAuthenticationStrategy
{
    private readonly IHttpContextAccessor _httpContextAccessor;
    private readonly IConfiguration _configuration;
    private readonly IUserReadService _userReadService;
    private readonly IAppAuthenticationService _appAuthenticationService;
    private readonly ILogger<OpenIdAuthenticationStrategy> _logger;

    public AuthenticationMethod Method => AuthenticationMethod.OAuth;

    public bool RequiresCredentials => false;

    public bool AutoLogon => false;

    public OpenIdAuthenticationStrategy(
        IHttpContextAccessor httpContextAccessor,
        IConfiguration configuration,
        IUserReadService userReadService,
        IAppAuthenticationService appAuthenticationService,
        ILogger<OpenIdAuthenticationStrategy> logger)
    {
        _httpContextAccessor = httpContextAccessor;
        _configuration = configuration;
        _userReadService = userReadService;
        _appAuthenticationService = appAuthenticationService;
        _logger = logger;
    }

    /// <summary>
    /// The strategy is available only when every configuration option has a non-empty value. An
    /// empty set of options also passes, because All over no items is true.
    /// </summary>
    public Task<bool> IsAvailableAsync()
    {
        var options = OpenIdAuthenticationDefaults.GetConfigurationOptions(_configuration);
        return Task.FromResult(options.All(a => !string.IsNullOrEmpty(a.Value)));
    }

    public async Task<ResolveUserResult> ResolveUserAsync(AuthenticationContext context)
    {
        var externalLogin = await GetExternalLoginAsync(_httpContextAccessor.HttpContext);

        // An empty key means there was no external sign-in or no HttpContext, so the caller is
        // told to start the "oauth" challenge instead of getting an unknown-user result.
        if (!string.IsNullOrEmpty(externalLogin))
        {
            var user = await _userReadService.FindByLoginAsync(OpenIdAuthenticationTicketHandler.LOGIN_PROVIDER_NAME, externalLogin);
            // A key that is present but linked to no account gives NotFound rather than another
            // challenge.
            if (user == null) return ResolveUserResult.NotFound();
            return ResolveUserResult.Found(user);
        }
        else
        {
            return ResolveUserResult.ChallengeRequired("oauth");
        }
    }

    public async Task<AuthStrategyResult> ExternalAuthenticateAsync(MasterAppUser user, AuthenticationContext context)
    {
        var externalLogin = await GetExternalLoginAsync(_httpContextAccessor.HttpContext);
        // The key is read again here rather than passed in. Any failed sign-in, whatever its
        // cause, is reported as invalid credentials for the given user.
        var loginResult = await _appAuthenticationService.ExternalLoginSignInAsync(OpenIdAuthenticationTicketHandler.LOGIN_PROVIDER_NAME, externalLogin, true);

        if (loginResult.Succeeded)
        {
            return AuthStrategyResult.Success(user, string.Empty);
        }
        else
        {
            return AuthStrategyResult.InvalidCredentials(user, string.Empty);
        }
    }

    private static async Task<string> GetExternalLoginAsync(HttpContext? httpContext)
    {
        // Without a request there is no cookie to read, so this gives the same empty key as a
        // missing sign-in.
        if (httpContext == null) return string.Empty;

        var result = await httpContext.AuthenticateAsync(IdentityConstants.ExternalScheme);

        // This needs both a successful authenticate and an authenticated identity. A principal
        // without a NameIdentifier claim also gives an empty string.
        if (result.Succeeded && result.Principal?.Identity?.IsAuthenticated == true)
        {
            return result.Principal.FindFirstValue(ClaimTypes.NameIdentifier) ?? string.Empty;
        }

        return string.Empty;
    }
}
