/*
 * LDAP strategy whose flow turns on the lock-out-protection switch from the base class. With
 * protection on, which is the default, ResolveUserAsync validates the password against LDAP at
 * once and ExternalAuthenticateAsync returns Skipped. With protection off, ResolveUserAsync only
 * checks that the account exists in the directory, and the password is validated later in
 * ExternalAuthenticateAsync. In both paths users are matched by an "Active Directory" external
 * login key.
 */
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Abstractions.Auth;
using GalmeRo.Common.Enums;
using GalmeRo.UserAuthentication.Core;
using GalmeRo.UserAuthentication.Core.Models.StepResults;

using GalmeRo.Common.Constants;
using GalmeRo.Common.UserAuth;
using GalmeRo.Infrastructure.UserAuth;

namespace GalmeRo.UserAuthentication.Strategies;

public sealed class LdapAuthenticationStrategy(
    LdapProvider ldapProvider,
    IActiveDirectorySettingsService activeDirectorySettingsService,
    IUserReadService userReadService) : BaseLdapAuthenticationStrategy(activeDirectorySettingsService), IAuthenticationStrategy
{
    public AuthenticationMethod Method => AuthenticationMethod.Ldap;
    public bool RequiresCredentials => true;
    public bool AutoLogon => false;

    public async Task<bool> IsAvailableAsync()
        => await ldapProvider.IsEnabledAsync();

    /// <summary>
    /// The switch is read again on every call rather than cached.
    /// </summary>
    public async Task<ResolveUserResult> ResolveUserAsync(AuthenticationContext context)
        => await IsTurnOffAdUserLockoutProtectionAsync()
            ? await ResolveUserWithoutAuthAsync(context)
            : await ResolveUserWithAuthAsync(context);

    public async Task<AuthStrategyResult> ExternalAuthenticateAsync(MasterAppUser user, AuthenticationContext context)
    {
        // With protection on the password was already validated during ResolveUserWithAuthAsync,
        // so there is nothing left to do here.
        if (!await IsTurnOffAdUserLockoutProtectionAsync())
            return AuthStrategyResult.Skipped(user);

        var ldapResult = await ldapProvider.ValidAsync(context.Login, context.Password);

        return ldapResult.Authenticated
            ? AuthStrategyResult.Success(user)
            : AuthStrategyResult.InvalidCredentials(user);
    }

    private async Task<ResolveUserResult> ResolveUserWithoutAuthAsync(AuthenticationContext context)
    {
        if (!await IsValidUserNameAsync(context.Login))
            return ResolveUserResult.NotFound();

        // An empty or null objectGUID means the directory has no such account. A non-empty value
        // is then used as the provider key of the "Active Directory" login.
        var objectGUID = await ldapProvider.CheckIfAdUserExistsAsync(context.Login);
        if (string.IsNullOrEmpty(objectGUID))
            return ResolveUserResult.NotFound();

        var user = await userReadService.FindByLoginAsync("Active Directory", objectGUID);
        return user is not null ? ResolveUserResult.Found(user) : ResolveUserResult.NotFound();
    }

    private async Task<ResolveUserResult> ResolveUserWithAuthAsync(AuthenticationContext context)
    {
        if (!await IsValidUserNameAsync(context.Login))
            return ResolveUserResult.NotFound();

        // A failed bind returns InvalidCredentials with an audit message naming the login, without
        // any lookup in the user store.
        var ldapResult = await ldapProvider.ValidAsync(context.Login, context.Password);

        if (!ldapResult.Authenticated)
        {
            return ResolveUserResult.InvalidCredentials(
                new AuthenticationPipelineStepStateResult(
                    Core.Enums.AuthenticationPipelineStepState.ResolveUserADInvalidCredentials,
                    AuditMessages.FailedActiveDirectoryLoginTemplate(context.Login)));
        }

        // On success the provider key from LDAP identifies the account. A directory user with no
        // linked application account yields NotFound, not InvalidCredentials.
        var user = await userReadService.FindByLoginAsync("Active Directory", ldapResult.ProviderKey!);

        return user is not null
            ? ResolveUserResult.FoundAndAuthenticated(
                user,
                new AuthenticationPipelineStepStateResult(
                    Core.Enums.AuthenticationPipelineStepState.ResolveUserADAuthenticated,
                    AuditMessages.SuccessfulActiveDirectoryLoginTemplate(context.Login)))
            : ResolveUserResult.NotFound();
    }
}
