/*
 * Signs a resolved user into the application, either directly when the chosen strategy needs no
 * credentials or through a password check whose failures go to the lock-out manager. Once a login
 * is judged successful, HandleSuccessfulLoginAsync records it, clears the failed-access count,
 * writes a fresh session-id claim, issues the sign-in and adds the user to a cache. The class
 * keeps no state of its own beyond the injected services.
 */
using Microsoft.AspNetCore.Identity;

using GalmeRo.BusinessLogic.Abstractions.Auth;
using GalmeRo.BusinessLogic.Abstractions.Cache;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Services.Abstractions;
using GalmeRo.Common.UserAuth;
using GalmeRo.UserAuthentication.Core;

namespace GalmeRo.UserAuthentication;

public class MasterSignInManager(
    IAppAuthenticationService appAuthenticationService,
    ILockOutManager lockOutManager,
    IClaimService claimService,
    IUserWriteService userWriteService,
    ISignInStateService signInStateService,
    IMasterUserCacheService masterUserCacheService) : IMasterSignInManager
{
    private readonly IAppAuthenticationService _appAuthenticationService = appAuthenticationService;
    private readonly ILockOutManager _lockOutManager = lockOutManager;
    private readonly IClaimService _claimService = claimService;
    private readonly IUserWriteService _userWriteService = userWriteService;
    private readonly ISignInStateService _signInStateService = signInStateService;
    private readonly IMasterUserCacheService _masterUserCacheService = masterUserCacheService;

    public async Task<SignInResult> SignInAsync(
        MasterAppUser user,
        AuthenticationContext context,
        bool requiresCredentials)
    {
        // Strategies that need no credentials have already established the identity, so the
        // password check is skipped and persistence follows RememberMe alone.
        if (!requiresCredentials)
        {
            await _appAuthenticationService.SignInAsync(user.Id, context.RememberMe);
            return SignInResult.Success;
        }

        // A null UserName is passed as an empty string rather than stopping the call.
        var result = await _appAuthenticationService.PasswordSignInAsync(
            userName: user.UserName ?? string.Empty,
            password: context.Password,
            isPersistent: context.RememberMe
        );

        if (!result.Succeeded)
        {
            // The lock-out manager sees the raw failed result. Only a resulting lock-out replaces
            // it, so a failure that does not lock the account returns the original result
            // unchanged.
            var failedAttempt = await _lockOutManager.HandleFailedLoginAttemptAsync(
                user: user,
                result: result,
                isAdAuth: false,
                context: context
            );

            if (failedAttempt.IsLockedOut)
            {
                return SignInResult.LockedOut;
            }
        }

        return result;
    }

    public async Task HandleSuccessfulLoginAsync(MasterAppUser user, AuthenticationContext context)
    {
        await _signInStateService.RegisterLogin(user.Id);
        await _userWriteService.ResetAccessFailedCountAsync(user.Id);

        // Each successful login writes a new random GUID as LastSessionId, replacing the value
        // from the previous login.
        await _claimService.UpdateClaimAsync(user.Id, "LastSessionId", Guid.NewGuid().ToString());
        await _appAuthenticationService.SignInAsync(user.Id, context.RememberMe);
        // Guid.Parse throws a FormatException when user.Id is not a GUID string, and this happens
        // after the sign-in call above has already run.
        await _masterUserCacheService.AddAsync(Guid.Parse(user.Id));
    }
}
