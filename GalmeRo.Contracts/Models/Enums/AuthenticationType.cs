namespace GalmeRo.Contracts.Models.Enums;

/// <summary>
/// The external authentications a user can be given or have removed: Active Directory, Kerberos
/// and OpenID logins.
/// </summary>
public enum AuthenticationType
{
    ActiveDirectory,
    Kerberos,
    OpenId
}
