using Microsoft.AspNetCore.Authentication;

namespace GalmeRo.Infrastructure.UserAuth.Kerberos;

/// <summary>
/// The Kerberos handler uses the base scheme options and adds no settings of its own.
/// </summary>
public class KerberosAuthenticationOptions : AuthenticationSchemeOptions { }
