// Stand-in for the Novell.Directory.Ldap.NETStandard package (LDAP client), which no registry here serves.
// Only the member GalmeRo.Infrastructure UserAuth/LdapProvider calls: the server-certificate check for SSL connections.

using System.Net.Security;

namespace Novell.Directory.Ldap;

public class LdapConnectionOptions
{
    internal RemoteCertificateValidationCallback? RemoteCertificateValidationCallback { get; private set; }

    public LdapConnectionOptions ConfigureRemoteCertificateValidationCallback(RemoteCertificateValidationCallback remoteCertificateValidationCallback)
    {
        RemoteCertificateValidationCallback = remoteCertificateValidationCallback;
        return this;
    }
}
