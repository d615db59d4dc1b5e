/*
 * Links external sign-in providers (Active Directory, Kerberos, OpenID) to a user and keeps a
 * boolean claim for each provider in step with those logins. Each add method first refuses a
 * provider the user already has. It then adds the login through AddUserLogin and sets the
 * provider's claim to "True", updating an existing claim or adding a new one. RemoveAuthentication
 * removes a login and EditUserExternalLogin swaps or adds one. Logins and claims are read through
 * the claim service, and logins are written through the user write service. Results come back as
 * MasterUserOperationResult: Succeed carries the user, Failed carries an IdentityResult.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.FeatureManagement;
using GalmeRo.BusinessLogic.Abstractions.Models.Audit;
using GalmeRo.BusinessLogic.Abstractions.Models.MasterUser;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Helpers;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.UserAuth;
using System;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;

namespace GalmeRo.BusinessLogic.Services;

public class AuthService : IAuthService
{
    private readonly IUserWriteService _userWriteService;
    private readonly IClaimService _claimService;
    private readonly IAuditService _auditService;
    private readonly IFeatureManager _featureManager;
    private readonly IHttpContextAccessor _httpContextAccessor;

    public AuthService(IUserWriteService userWriteService, IClaimService claimService, IAuditService auditService, IFeatureManager featureManager, IHttpContextAccessor httpContextAccessor)
    {
        _userWriteService = userWriteService;
        _claimService = claimService;
        _auditService = auditService;
        _featureManager = featureManager;
        _httpContextAccessor = httpContextAccessor;
    }

    public async Task<MasterUserOperationResult> AddActiveDirectoryAuthentication(MasterAppUser user, string userSid, string userName)
    {
        // A provider the user already has is refused before anything is written, so this method
        // never adds a second Active Directory login.
        if (await IsAuthenticationProviderLoginPresent(user, "Active Directory"))
            return new MasterUserOperationResult.Failed(IdentityResult.Failed(new IdentityError { Code = "EVVIVIO", Description = $"Requested user already has AD provider" }));

        var result = await AddUserLogin(user, "Active Directory", userSid, userName);
        // Any result other than Succeed, that is the Failed from AddUserLogin, is passed back
        // unchanged; the claim is only touched once the login exists.
        if (result is not MasterUserOperationResult.Succeed resultSuccess)
            return result;

        // The claim may already exist, for example set to "False" by RemoveAuthentication, so it
        // is updated instead of being added a second time.
        if ((await _claimService.GetClaimsAsync(resultSuccess.User.Id)).Any(x => x.Type == "ActiveDirectoryAuthentication"))
            await _claimService.UpdateClaimAsync(resultSuccess.User.Id, "ActiveDirectoryAuthentication", "True");
        else
        {
            var toReturn = await _claimService.AddClaimAsync(resultSuccess.User.Id, new Claim("ActiveDirectoryAuthentication", "True"));
            // A failed claim add returns Failed while the login added above stays in place.
            if (!toReturn.Succeeded)
                return new MasterUserOperationResult.Failed(toReturn);
        }

        return new MasterUserOperationResult.Succeed(resultSuccess.User);
    }

    public async Task<MasterUserOperationResult> AddKerberosAuthentication(MasterAppUser user, string kerberosUserId)
    {
        if (await IsAuthenticationProviderLoginPresent(user, "Kerberos"))
            return new MasterUserOperationResult.Failed(IdentityResult.Failed(new IdentityError { Code = "EVVIVIO", Description = $"Requested user already has Kerberos authentication" }));

        // Kerberos stores the same id as both provider key and display name.
        var result = await AddUserLogin(user, "Kerberos", kerberosUserId, kerberosUserId);
        if (result is not MasterUserOperationResult.Succeed resultSuccess)
            return result;

        // Unlike the other two providers, the Kerberos claim type is the bare provider name.
        if ((await _claimService.GetClaimsAsync(resultSuccess.User.Id)).Any(x => x.Type == "Kerberos"))
            await _claimService.UpdateClaimAsync(resultSuccess.User.Id, "Kerberos", "True");
        else
        {
            var toReturn = await _claimService.AddClaimAsync(resultSuccess.User.Id, new Claim("Kerberos", "True"));
            if (!toReturn.Succeeded)
                return new MasterUserOperationResult.Failed(toReturn);
        }

        return new MasterUserOperationResult.Succeed(resultSuccess.User);
    }

    public async Task<MasterUserOperationResult> AddOpenIdAuthentication(MasterAppUser user, string openIdUserId)
    {
        if (await IsAuthenticationProviderLoginPresent(user, "OpenID"))
            return new MasterUserOperationResult.Failed(IdentityResult.Failed(new IdentityError { Code = "EVVIVIO", Description = $"Requested user already has OpenId authentication" }));

        // Same flow as the Active Directory method, with the id used as key and name and
        // "OpenIDAuthentication" as the claim type.
        var result = await AddUserLogin(user, "OpenID", openIdUserId, openIdUserId);
        if (result is not MasterUserOperationResult.Succeed resultSuccess)
            return result;

        if ((await _claimService.GetClaimsAsync(resultSuccess.User.Id)).Any(x => x.Type == "OpenIDAuthentication"))
            await _claimService.UpdateClaimAsync(resultSuccess.User.Id, "OpenIDAuthentication", "True");
        else
        {
            var toReturn = await _claimService.AddClaimAsync(resultSuccess.User.Id, new Claim("OpenIDAuthentication", "True"));
            if (!toReturn.Succeeded)
                return new MasterUserOperationResult.Failed(toReturn);
        }

        return new MasterUserOperationResult.Succeed(resultSuccess.User);
    }

    public async Task<MasterUserOperationResult> RemoveAuthentication(MasterAppUser user, string loginProvider)
    {
        // The login is looked up by provider name to get its stored provider key, which
        // RemoveLoginAsync needs along with the provider.
        var login = (await _claimService.GetLoginsAsync(user.Id)).FirstOrDefault(f => f.LoginProvider == loginProvider);
        if (login == null)
            return new MasterUserOperationResult.Failed(IdentityResult.Failed(new IdentityError { Code = "EVVIVIO", Description = $"Specified user does not have {loginProvider} authentication" }));

        var removeLoginResult = await _userWriteService.RemoveLoginAsync(user.Id, loginProvider, login.ProviderKey);
        if (!removeLoginResult.Succeeded)
            return new MasterUserOperationResult.Failed(removeLoginResult);

        // Maps provider names to the claim types the add methods set; any other provider maps to
        // null, so its login is removed but no claim changes.
        var claim = loginProvider switch
        {
            "Active Directory" => "ActiveDirectoryAuthentication",
            "Kerberos" => "Kerberos",
            "OpenID" => "OpenIDAuthentication",
            _ => null
        };

        // The claim is set to "False" and not deleted, which is why the add methods check for an
        // existing claim before adding one.
        if (claim != null)
            await _claimService.UpdateClaimAsync(user.Id, claim, "False");

        return new MasterUserOperationResult.Succeed(user);
    }

    public async Task<bool> IsAuthenticationProviderLoginPresent(MasterAppUser user, string loginProvider)
    {
        var logins = await _claimService.GetLoginsAsync(user.Id);
        return logins.Any(f => f.LoginProvider == loginProvider);
    }

    /// <summary>
    /// Reads the user's claims and returns the boolean value of the first claim of the given type.
    /// </summary>
    public async Task<bool> GetUserAuthenticationTypeValueAsync(string authenticationType, MasterAppUser user)
    {
        var authClaim = (await _claimService.GetClaimsAsync(user.Id)).FirstOrDefault(f => f.Type == authenticationType);
        if (authClaim != null)
        {
            // A missing claim and a value bool.TryParse can't read, such as "yes", both give
            // false; "True" and "true" give true.
            bool.TryParse(authClaim.Value, out var value);
            return value;
        }

        return false;
    }

    /// <summary>
    /// Points the user's login for a provider at a new external key. With no login yet, it adds one
    /// and sets the claim to "True". With a different key, it removes the old login and adds the
    /// new one, leaving the claim as it is. With the same key, it returns Succeed at once with no
    /// write and no audit record.
    /// </summary>
    public async Task<MasterUserOperationResult> EditUserExternalLogin(MasterAppUser user, string loginProvider, string externalProviderKey, string externalName)
    {
        var userLogin = (await _claimService.GetLoginsAsync(user.Id)).FirstOrDefault(f => f.LoginProvider == loginProvider);
        if (userLogin != null)
        {
            if (userLogin.ProviderKey == externalProviderKey)
                return new MasterUserOperationResult.Succeed(user);

            // The old key is removed before the new one is added; if the add then fails, Failed is
            // returned after the old login is already gone.
            var removeLoginResult = await _userWriteService.RemoveLoginAsync(user.Id, loginProvider, userLogin.ProviderKey);
            if (!removeLoginResult.Succeeded)
                return new MasterUserOperationResult.Failed(removeLoginResult);

            var addLoginResult = await _userWriteService.AddLoginAsync(user.Id, new UserLoginInfo(loginProvider, externalProviderKey, externalName));
            if (!addLoginResult.Succeeded)
                return new MasterUserOperationResult.Failed(addLoginResult);
        }
        else
        {
            var addLoginResult = await _userWriteService.AddLoginAsync(user.Id, new UserLoginInfo(loginProvider, externalProviderKey, externalName));
            if (!addLoginResult.Succeeded)
                return new MasterUserOperationResult.Failed(addLoginResult);

            // Same provider-to-claim map as RemoveAuthentication; only this fresh-login branch
            // sets the claim to "True".
            var claim = loginProvider switch
            {
                "Active Directory" => "ActiveDirectoryAuthentication",
                "Kerberos" => "Kerberos",
                "OpenID" => "OpenIDAuthentication",
                _ => null
            };

            if (claim != null)
                await _claimService.UpdateClaimAsync(user.Id, claim, "True");
        }

        // Reached on both write paths; the comment holds the new external name, e.g. Kerberos user
        // has been changed to "host01". It is the only audit record this class writes.
        await AddAuditRecordAsync(LoggableAction.Update, Sections.Users, user.UserName, $"{loginProvider} user has been changed to \"{externalName}\"", user);
        return new MasterUserOperationResult.Succeed(user);
    }

    private async Task AddAuditRecordAsync(LoggableAction action, Sections section, string userName, string? comment =  "", MasterAppUser? user = null)
    {
        // Auditing is gated by the "AuditAPI" feature flag; when the flag is off, this call does
        // nothing.
        if (await _featureManager.IsEnabledAsync("AuditAPI"))
        {
            // HttpContext is null outside a request, and the IP address then falls back to an
            // empty string.
            HttpRequest? httpRequest = _httpContextAccessor.HttpContext?.Request;
            await _auditService.AddAuditRecordAsync(new AuthAuditRecord(action, section, userName, comment,
                httpRequest is not null ? IpAddressHelper.Get(httpRequest) : string.Empty, user));
        }
    }

    /// <summary>
    /// Wraps AddLoginAsync so callers can pattern-match on Succeed; the user in the result is the
    /// same instance that was passed in.
    /// </summary>
    private async Task<MasterUserOperationResult> AddUserLogin(MasterAppUser user, string providerName, string externalUserId, string externalUserName)
    {
        var addLoginResult = await _userWriteService.AddLoginAsync(user.Id, new UserLoginInfo(providerName, externalUserId, externalUserName));
        if (!addLoginResult.Succeeded)
            return new MasterUserOperationResult.Failed(addLoginResult);

        return new MasterUserOperationResult.Succeed(user);
    }
}
