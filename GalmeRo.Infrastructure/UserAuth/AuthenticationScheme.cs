namespace GalmeRo.Infrastructure.UserAuth;

public enum AuthenticationScheme
{
    /// <summary>
    /// Zero means no scheme has been chosen.
    /// </summary>
    Undefined = 0,
    
    /// <summary>
    /// Ntlm authentication/authorization process
    /// </summary>
    Windows,
    
    /// <summary>
    /// Kerberos authentication/authorization process
    /// </summary>
    KerberosAuthentication
}
