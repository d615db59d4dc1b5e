/*
 * External login handling for a MasterAppUser: add methods for Active Directory, Kerberos and
 * OpenID, a general edit and remove keyed by a login provider string, a presence check, and a bool
 * lookup by authentication type.
 */
using GalmeRo.BusinessLogic.Abstractions.Models.MasterUser;
using GalmeRo.Common.UserAuth;

namespace GalmeRo.BusinessLogic.Abstractions.Services;

public interface IAuthService
{
    /// <summary>
    /// Every call returns a MasterUserOperationResult rather than throwing or returning nothing.
    /// </summary>
    Task<MasterUserOperationResult> AddActiveDirectoryAuthentication(MasterAppUser user, string userSid, string userName);
    Task<MasterUserOperationResult> AddKerberosAuthentication(MasterAppUser user, string kerberosUserId);
    Task<MasterUserOperationResult> AddOpenIdAuthentication(MasterAppUser user, string openIdUserId);
    /// <summary>
    /// The external provider key and name are nullable.
    /// </summary>
    Task<MasterUserOperationResult> EditUserExternalLogin(MasterAppUser user, string loginProvider, string? externalProviderKey, string? externalName);
    Task<MasterUserOperationResult> RemoveAuthentication(MasterAppUser user, string loginProvider);
    Task<bool> IsAuthenticationProviderLoginPresent(MasterAppUser user, string loginProvider);
    public Task<bool> GetUserAuthenticationTypeValueAsync(string authenticationType, MasterAppUser user);
}
