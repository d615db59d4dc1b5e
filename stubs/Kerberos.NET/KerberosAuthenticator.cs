// Stand-in for the Kerberos.NET package (Kerberos ticket validation), which no registry here serves.
// Only the members GalmeRo.Infrastructure UserAuth/Kerberos calls. It validates nothing: every ticket is refused with a
// NotSupportedException, which KerberosAuthenticationHandler turns into a failed authentication.

using System.Security.Claims;
using Kerberos.NET.Crypto;

namespace Kerberos.NET;

public class KerberosAuthenticator
{
    public KerberosAuthenticator(KeyTable keytab)
    {
    }

    public Task<ClaimsIdentity> Authenticate(string requestString)
        => throw new NotSupportedException("Kerberos is not available here: no Kerberos ticket validator is included in this build.");
}
