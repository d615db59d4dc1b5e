using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Identity;
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading.Tasks;

namespace GalmeRo.Common.Services.Abstractions;

/// <summary>
/// Provides the APIs for user sign in.
/// </summary>
public interface IAppAuthenticationService
{
    /// <summary>
    /// Signs in the specified <paramref name="userId"/> for the current HTTP context.
    /// </summary>
    /// <param name="userId">The UserId to sign in.</param>
    /// <param name="isPersistent">Flag indicating whether the sign-in cookie should persist after the browser is closed.</param>
    /// <param name="additionalClaims">The sequence of <see cref="Claim"/> to include to the sign-in cookie other than the one associated with
    /// <paramref name="userId"></paramref>.</param>
    Task SignInAsync(string userId, bool isPersistent, IEnumerable<Claim> additionalClaims = null);

    /// <summary>
    /// Signs the current user out of the application.
    /// </summary>
    Task SignOutAsync(bool resetActivity = true);

    /// <summary>
    /// Refreshes the user's sign-in information by assigning the new <see cref="Claim"/> set to the sign-in cookie.
    /// </summary>
    /// <param name="userId">The UserId.</param>
    Task RefreshSignInAsync(string userId);

    /// <summary>
    /// Attempts to sign in the specified <paramref name="userId"/> and <paramref name="password"/> combination
    /// as an asynchronous operation.
    /// </summary>
    /// <param name="userId">The UserId.</param>
    /// <param name="password">The password to attempt to sign in with.</param>
    /// <returns>
    /// The task object representing the asynchronous operation containing the <see cref="SignInResult"/>
    /// for the sign-in attempt.
    /// </returns>
    Task<SignInResult> CheckPasswordSignInAsync(string userId, string password);

    /// <summary>
    /// Undocumented methods follow the same pattern: they return a SignInResult or principal for
    /// the given user.
    /// </summary>
    Task<SignInResult> PasswordSignInAsync(string userName, string password, bool isPersistent);

    /// <summary>
    /// expectedXsrf is optional and defaults to null.
    /// </summary>
    Task<ExternalLoginInfo> GetExternalLoginInfoAsync(string expectedXsrf = null);

    /// <summary>
    /// Signs in by external provider name and provider key.
    /// </summary>
    Task<SignInResult> ExternalLoginSignInAsync(string loginProvider, string providerKey, bool isPersistent);

    Task<IEnumerable<AuthenticationScheme>> GetExternalAuthenticationSchemesAsync();

    /// <summary>
    /// Builds a principal from the user id without signing in.
    /// </summary>
    Task<ClaimsPrincipal> CreateUserPrincipalAsync(string userId);
}
