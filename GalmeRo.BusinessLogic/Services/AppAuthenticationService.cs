/*
 * Signs users in and out with the Identity application cookie through the current HttpContext, so
 * every method needs an active request. A principal is built from the user's id and name, the
 * stored claims, any extra claims and the roles. Password login checks lockout first, then
 * verifies the hash, and issues the cookie only on success. External login reads the external
 * cookie, optionally matches its XSRF item, maps the provider key to a user, signs in and then
 * clears the external cookie.
 */
using System.Security.Claims;
using System.Text.Json;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using GalmeRo.Common;
using GalmeRo.Common.Extensions;
using GalmeRo.Common.Services.Abstractions;
using GalmeRo.Common.UserAuth;
using GalmeRo.BusinessLogic.Abstractions.Auth;
using GalmeRo.BusinessLogic.Abstractions.Services;

namespace GalmeRo.BusinessLogic.Services;

/// <summary>
/// Аутентификация на основе cookie.
/// </summary>
public class AppAuthenticationService : IAppAuthenticationService
{
    private readonly IUserReadService _userReadService;
    private readonly IUserWriteService _userWriteService;
    private readonly IClaimService _claimService;
    private readonly IHttpContextAccessor _httpContextAccessor;
    private readonly IPasswordHasher<MasterAppUser> _passwordHasher;
    private readonly IAuthenticationSchemeProvider _schemeProvider;
    private readonly ILockOutManager _lockOutManager;

    public AppAuthenticationService(
        IUserReadService userReadService,
        IUserWriteService userWriteService,
        IClaimService claimService,
        IHttpContextAccessor httpContextAccessor,
        IPasswordHasher<MasterAppUser> passwordHasher,
        IAuthenticationSchemeProvider schemeProvider,
        ILockOutManager lockOutManager)
    {
        _userReadService = userReadService;
        _userWriteService = userWriteService;
        _claimService = claimService;
        _httpContextAccessor = httpContextAccessor;
        _passwordHasher = passwordHasher;
        _schemeProvider = schemeProvider;
        _lockOutManager = lockOutManager;
    }

    /// <inheritdoc />
    public async Task SignInAsync(string userId, bool isPersistent, IEnumerable<Claim>? additionalClaims = null)
    {
        var user = await _userReadService.FindByIdAsync(userId);
        // An unknown id returns quietly and no cookie is issued.
        if (user is null) return;
        await SignInAsync(user, isPersistent, additionalClaims);
    }

    /// <summary>
    /// Реализация входа в систему
    /// </summary>
    private async Task SignInAsync(MasterAppUser user, bool isPersistent, IEnumerable<Claim>? additionalClaims = null,
    string loginProvider = "")
    {
        // On password and refresh sign-ins, any leftover external cookie is cleared first; the
        // external path clears it after sign-in instead.
        if (string.IsNullOrEmpty(loginProvider))
        {
            await _httpContextAccessor.HttpContext!.SignOutAsync(IdentityConstants.ExternalScheme);
        }

        // A null UserName becomes an empty Name claim.
        var claims = new List<Claim>
        {
            new(ClaimTypes.NameIdentifier, user.Id),
            new(ClaimTypes.Name, user.UserName ?? "")
        };

        var userClaims = await _claimService.GetClaimsAsync(user.Id);
        claims.AddRange(userClaims);

        // Extra claims are appended after the stored ones, and duplicates are not removed.
        if (additionalClaims is not null)
            claims.AddRange(additionalClaims);

        var roles = await _userReadService.GetRolesAsync(user.Id);
        // This string is the value of ClaimTypes.Role, so the identity's role checks see these
        // claims.
        claims.AddRange(roles.Select(r => new Claim("http://schemas.microsoft.com/ws/2008/06/identity/claims/role", r)));

        // Giving an authentication type makes the identity count as authenticated.
        var principal = new ClaimsPrincipal(new ClaimsIdentity(claims, IdentityConstants.ApplicationScheme));
        // IsPersistent chooses between a cookie that survives a browser restart and a session
        // cookie.
        await _httpContextAccessor.HttpContext!.SignInAsync(IdentityConstants.ApplicationScheme, principal,
            new AuthenticationProperties
            {
                IsPersistent = isPersistent
            });
    }

    /// <inheritdoc />
    public async Task SignOutAsync(bool resetActivity = true)
    {
        var userPrincipal = _httpContextAccessor.HttpContext?.User;
        // When resetActivity is set, the LastActivityDate claim is stored as null for the
        // signed-in user before the cookie is removed.
        if (resetActivity && userPrincipal.IsApplicationAuthenticated())
        {
            var name = _httpContextAccessor.HttpContext.User.FindFirstValue(ClaimTypes.NameIdentifier);
            if (name is not null)
            {
                await _claimService.UpdateClaimAsync(name, "LastActivityDate", null);
            }
        }
        await _httpContextAccessor.HttpContext!.SignOutAsync(IdentityConstants.ApplicationScheme);
    }

    /// <inheritdoc />
    public async Task RefreshSignInAsync(string userId)
    {
        // The cookie is rebuilt from the current stored claims and roles and is always issued as
        // non-persistent.
        await SignInAsync(userId, isPersistent: false);
    }

    /// <inheritdoc />
    public async Task<SignInResult> CheckPasswordSignInAsync(string userId, string password)
    {
        var user = await _userReadService.FindByIdAsync(userId);
        if (user is null) return SignInResult.Failed;

        // Lockout is checked before the password, so a locked user gets LockedOut even with a
        // correct password.
        if (_lockOutManager.IsLockedOut(user))
            return SignInResult.LockedOut;

        // A user without a hash always fails; only Failed is rejected, so SuccessRehashNeeded
        // counts as success and the hash is not updated here.
        if (user.PasswordHash is not null &&
            _passwordHasher.VerifyHashedPassword(user, user.PasswordHash, password) != PasswordVerificationResult.Failed)
        {
            return SignInResult.Success;
        }

        return SignInResult.Failed;
    }

    /// <inheritdoc />
    public async Task<SignInResult> PasswordSignInAsync(string userName, string password, bool isPersistent)
    {
        var userResult = await _userReadService.FindByNameAsync(userName);
        if (userResult is null) return SignInResult.Failed;

        // The flow is name to id, then the password check, then sign-in by id; a LockedOut or
        // Failed result is returned without a cookie.
        var result = await CheckPasswordSignInAsync(userResult.Id, password);
        if (result.Succeeded)
            await SignInAsync(userResult.Id, isPersistent);
        return result;
    }

    /// <inheritdoc />
    public async Task<ExternalLoginInfo?> GetExternalLoginInfoAsync(string? expectedXsrf = null)
    {
        // The provider name is read from the .AuthScheme item, so a result without that item
        // returns null.
        var auth = await _httpContextAccessor.HttpContext!.AuthenticateAsync(IdentityConstants.ExternalScheme);
        var items = auth?.Properties?.Items;
        if (auth?.Principal is null || items is null || !items.ContainsKey(".AuthScheme"))
            return null;

        if (expectedXsrf is not null)
        {
            // When an expected value is given, the XsrfId item must be present and equal to it;
            // when it is null, this check is skipped.
            if (!items.TryGetValue("XsrfId", out var userId) || userId != expectedXsrf)
                return null;
        }

        var providerKey = auth.Principal.FindFirstValue(ClaimTypes.NameIdentifier);
        var provider = items[".AuthScheme"];

        if (providerKey is null || provider is null)
            return null;

        // If no listed scheme matches, the provider name itself is used as the display name.
        var providerDisplayName = (await GetExternalAuthenticationSchemesAsync())
            .FirstOrDefault(p => p.Name == provider)?.DisplayName ?? provider;

        return new ExternalLoginInfo(auth.Principal, provider, providerKey, providerDisplayName)
        {
            AuthenticationTokens = auth.Properties!.GetTokens(),
            AuthenticationProperties = auth.Properties
        };
    }

    /// <inheritdoc />
    public async Task<SignInResult> ExternalLoginSignInAsync(string loginProvider, string providerKey, bool isPersistent)
    {
        var user = await _userReadService.FindByLoginAsync(loginProvider, providerKey);
        if (user is null) return SignInResult.Failed;

        // An empty loginProvider is not passed here, so the external cookie is kept until sign-in
        // finishes.
        await SignInAsync(user, isPersistent, loginProvider: loginProvider);
        await _httpContextAccessor.HttpContext!.SignOutAsync(IdentityConstants.ExternalScheme);
        return SignInResult.Success;
    }

    /// <inheritdoc />
    public async Task<IEnumerable<AuthenticationScheme>> GetExternalAuthenticationSchemesAsync()
    {
        // Only schemes with a display name are returned, and lookups above use this list.
        var schemes = await _schemeProvider.GetAllSchemesAsync();
        return schemes
            .Where(s => !string.IsNullOrEmpty(s.DisplayName))
            .ToList();
    }

    /// <inheritdoc />
    public async Task<ClaimsPrincipal> CreateUserPrincipalAsync(string userId)
    {
        // Unlike sign-in, an unknown user throws here.
        var user = await _userReadService.FindByIdAsync(userId);
        if (user is null)
            throw new InvalidOperationException($"User {userId} not found");

        // Builds the same claims as sign-in, minus the extra claims, and issues no cookie.
        var claims = new List<Claim>
        {
            new(ClaimTypes.NameIdentifier, user.Id),
            new(ClaimTypes.Name, user.UserName ?? "")
        };

        var userClaims = await _claimService.GetClaimsAsync(userId);
        claims.AddRange(userClaims);

        var roles = await _userReadService.GetRolesAsync(userId);
        claims.AddRange(roles.Select(r => new Claim("http://schemas.microsoft.com/ws/2008/06/identity/claims/role", r)));

        return new ClaimsPrincipal(new ClaimsIdentity(claims, IdentityConstants.ApplicationScheme));
    }
}
