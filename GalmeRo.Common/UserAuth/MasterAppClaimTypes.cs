namespace GalmeRo.Common.UserAuth
{
    /// <summary>
    /// Claim types of a user; the member names are the stored claim type strings (see IClaimService).
    /// </summary>
    public enum MasterAppClaimTypes
    {
        PasswordChangeRequired,
        LastPasswordChange,
        ActiveDirectoryAuthentication,
        OpenIDAuthentication,
        Kerberos,
        LastActivityDate,
        LastSessionId,
        PreferredLanguage,
        AuthenticationMethod
    }
}
