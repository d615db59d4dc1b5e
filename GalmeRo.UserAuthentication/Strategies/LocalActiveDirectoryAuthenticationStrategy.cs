/*
 * Active Directory strategy with the same two-path design as the LDAP strategy, but it validates
 * through ActiveDirectoryProvider. It is available only on Windows, and only when the
 * ActiveDirectoryEnabled setting parses to true. When lock-out protection is on, credentials are
 * checked while resolving the user and the later external step is skipped. When protection is off,
 * resolution only confirms that the directory account exists, and ExternalAuthenticateAsync then
 * checks the password.
 */
using System.Runtime.InteropServices;

using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Abstractions.Auth;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Models.Enums;
using GalmeRo.UserAuthentication.Core;
using GalmeRo.UserAuthentication.Core.Models.StepResults;

using GalmeRo.Common.Constants;
using GalmeRo.Common.UserAuth;
using GalmeRo.Infrastructure.UserAuth;

namespace GalmeRo.UserAuthentication.Strategies;

public sealed class LocalActiveDirectoryAuthenticationStrategy(
    ActiveDirectoryProvider activeDirectoryProvider,
    IActiveDirectorySettingsService activeDirectorySettingsService,
    IUserReadService userReadService) : BaseLdapAuthenticationStrategy(activeDirectorySettingsService), IAuthenticationStrategy
{
    public AuthenticationMethod Method => AuthenticationMethod.LocalActiveDirectory;
    public bool RequiresCredentials => true;
    public bool AutoLogon => false;

    public async Task<bool> IsAvailableAsync()
    {
        // The platform check runs first, so no settings are read on non-Windows hosts.
        if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            return false;

        var settings = await ActiveDirectorySettingsService.GetSettingsDictAsync();
        settings.TryGetValue(SettingType.ActiveDirectoryEnabled, out var value);
        // A missing entry, null setting or unparsable value all leave the strategy unavailable.
        return bool.TryParse(value?.Setting?.Value, out var result) && result;
    }

    public async Task<ResolveUserResult> ResolveUserAsync(AuthenticationContext context)
        => await IsTurnOffAdUserLockoutProtectionAsync()
            ? await ResolveUserWithoutAuthAsync(context)
            : await ResolveUserWithAuthAsync(context);

    public async Task<AuthStrategyResult> ExternalAuthenticateAsync(MasterAppUser user, AuthenticationContext context)
    {
        // Protection on means ResolveUserWithAuthAsync has already checked the password, so this
        // step reports Skipped.
        if (!await IsTurnOffAdUserLockoutProtectionAsync())
            return AuthStrategyResult.Skipped(user);

        // Reached only when protection is off. This is the single password check on that path, and
        // its result decides between Success and InvalidCredentials.
        var localAdResult = await activeDirectoryProvider.ValidAsync(context.Login, context.Password);

        return localAdResult.Authenticated
            ? AuthStrategyResult.Success(user)
            : AuthStrategyResult.InvalidCredentials(user);
    }

    private async Task<ResolveUserResult> ResolveUserWithoutAuthAsync(AuthenticationContext context)
    {
        // Login-name rules apply on both paths, so a bare name fails here whenever full AD user
        // names are required.
        if (!await IsValidUserNameAsync(context.Login))
            return ResolveUserResult.NotFound();

        // Only confirms existence. The objectGUID it returns becomes the "Active Directory"
        // provider key used for the user lookup.
        var objectGUID = await activeDirectoryProvider.CheckIfAdUserExistsAsync(context.Login);
        if (string.IsNullOrEmpty(objectGUID))
            return ResolveUserResult.NotFound();

        var user = await userReadService.FindByLoginAsync("Active Directory", objectGUID);
        return user is not null ? ResolveUserResult.Found(user) : ResolveUserResult.NotFound();
    }

    private async Task<ResolveUserResult> ResolveUserWithAuthAsync(AuthenticationContext context)
    {
        if (!await IsValidUserNameAsync(context.Login))
            return ResolveUserResult.NotFound();
            
        // A failed validation ends resolution with InvalidCredentials and an audit message naming
        // the login.
        var localAdResult = await activeDirectoryProvider.ValidAsync(context.Login, context.Password);

        if (!localAdResult.Authenticated)
        {
            return ResolveUserResult.InvalidCredentials(
                new AuthenticationPipelineStepStateResult(
                    Core.Enums.AuthenticationPipelineStepState.ResolveUserADInvalidCredentials,
                    AuditMessages.FailedActiveDirectoryLoginTemplate(context.Login)));
        }

        // The key returned on successful validation is what links the directory account to an
        // application user. No match gives NotFound even though the password was correct.
        var user = await userReadService.FindByLoginAsync("Active Directory", localAdResult.ProviderKey!);

        return user is not null
            ? ResolveUserResult.FoundAndAuthenticated(
                user,
                new AuthenticationPipelineStepStateResult(
                    Core.Enums.AuthenticationPipelineStepState.ResolveUserADAuthenticated,
                    AuditMessages.SuccessfulActiveDirectoryLoginTemplate(context.Login)))
            : ResolveUserResult.NotFound();
    }
}
