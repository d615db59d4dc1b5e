/*
 * Claim and login access for users: constants naming claim types, synchronous readers that pull
 * typed values out of a claim sequence, asynchronous calls that add, remove, update and list a
 * user's claims and logins by string user id, and Active Directory and default admin queries.
 */
using Microsoft.AspNetCore.Identity;
using GalmeRo.Common.UserAuth;
using System.Security.Claims;

namespace GalmeRo.BusinessLogic.Abstractions.Services;

public interface IClaimService
{
    /// <summary>
    /// Each constant is the nameof a MasterAppClaimTypes member, so its value is that member's
    /// name, for example PasswordChangeRequired; renaming a member changes the claim type string
    /// these constants give.
    /// </summary>
    public const string PASSWORD_CHANGE_REQUIRED_TYPE = nameof(MasterAppClaimTypes.PasswordChangeRequired);
    public const string LAST_PASSWORD_CHANGE_DATE_TYPE = nameof(MasterAppClaimTypes.LastPasswordChange);
    public const string ACTIVE_DIRECTORY_AUTH_TYPE = nameof(MasterAppClaimTypes.ActiveDirectoryAuthentication);
    public const string OPENID_AUTH_TYPE = nameof(MasterAppClaimTypes.OpenIDAuthentication);
    public const string KERBEROS_AUTH_TYPE = nameof(MasterAppClaimTypes.Kerberos);
    public const string LAST_ACTIVITY_DATE_TYPE = nameof(MasterAppClaimTypes.LastActivityDate);
    public const string LAST_SESSION_ID_TYPE = nameof(MasterAppClaimTypes.LastSessionId);
    public const string PreferredLanguage = nameof(MasterAppClaimTypes.PreferredLanguage);
    public const string AUTHENTICATION_METHOD_TYPE = nameof(MasterAppClaimTypes.AuthenticationMethod);

    /// <summary>
    /// These readers take claims already in hand, not a user id, and return typed values; the date
    /// and session id readers return nullable results.
    /// </summary>
    bool GetPasswordChangeRequiredClaim(IEnumerable<Claim> claims);
    DateTime? GetLastPasswordChangeDateClaim(IEnumerable<Claim> claims);
    string? GetSessionIdClaim(IEnumerable<Claim> claims);
    bool GetBoolClaim(IEnumerable<Claim> claims, string claimType);

    Task<IdentityResult> AddClaimAsync(string userId, Claim claim);
    Task<IdentityResult> RemoveClaimAsync(string userId, Claim claim);
    /// <summary>
    /// Takes the claim type and new value as strings rather than a Claim, unlike the add and remove
    /// calls.
    /// </summary>
    Task UpdateClaimAsync(string userId, string claimType, string newValue);
    Task<IList<Claim>> GetClaimsAsync(string userId);
    Task<IList<UserLoginInfo>> GetLoginsAsync(string userId);
    /// <summary>
    /// Returns Active Directory logins keyed by Guid.
    /// </summary>
    Task<Dictionary<Guid, string>> GetActiveDirectoryLoginsAsync();
    Task<bool> GetDefaultAdminHasActiveDirectoryAccountAsync();
    /// <summary>
    /// The returned id is nullable.
    /// </summary>
    Task<string?> GetDefaultAdminIdAsync();
    Task<bool> IsADLoginInManagerAsync(string activeDirectoryKey);
}
