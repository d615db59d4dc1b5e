using Microsoft.AspNetCore.Authentication;

namespace GalmeRo.Infrastructure.UserAuth.Kerberos;

/// <summary>
/// Default values used by Kerberos as an authentication provider.
/// </summary>
public static class KerberosAuthenticationDefaults
{
    public const string ProviderName = "Kerberos";
    public const string AuthenticationScheme = "KerberosAuthentication";
    /// <summary>
    /// Value of the Authorization header scheme used by Kerberos.
    /// </summary>
    public const string AuthorizationHeader = "Negotiate";
}
