using System.Security.Claims;
using Microsoft.AspNetCore.Identity;

namespace GalmeRo.Common.Extensions;

/// <summary>
/// Extension methods for IPrincipal.
/// </summary>
public static class PrincipalExtensions
{
    /// <summary>
    /// Checks if the specified principal is authenticated using the application authentication scheme.
    /// </summary>
    /// <param name="principal">The principal.</param>
    /// <returns><c>true</c> if the specified principal is application authenticated; otherwise, <c>false</c>.</returns>
    public static bool IsApplicationAuthenticated(this ClaimsPrincipal? principal)
    {
        // An authenticated identity from another scheme, such as a bearer token, returns false.
        if (principal?.Identity?.IsAuthenticated == true)
        {
            // The comparison is ordinal, so the scheme name must match exactly.
            return string.Equals(principal.Identity.AuthenticationType, IdentityConstants.ApplicationScheme, StringComparison.Ordinal);
        }

        return false;
    }
}
