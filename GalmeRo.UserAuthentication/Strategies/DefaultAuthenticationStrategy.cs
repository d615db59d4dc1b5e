/*
 * Username and password strategy backed by the application's own user store. It is offered unless
 * the security configuration limits sign-in to Active Directory or disables default
 * authentication. The password is checked later by the sign-in manager, so
 * ExternalAuthenticateAsync has nothing to validate.
 */
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Abstractions.Auth;
using GalmeRo.Common.Enums;
using GalmeRo.UserAuthentication.Core;
using GalmeRo.UserAuthentication.Core.Models.StepResults;
using GalmeRo.Infrastructure.UserAuth;
using GalmeRo.Common.UserAuth;

namespace GalmeRo.UserAuthentication.Strategies;

public class DefaultAuthenticationStrategy(
    IUserReadService userReadService,
    SecurityConfiguration securityConfiguration) : IAuthenticationStrategy
{
    public AuthenticationMethod Method => AuthenticationMethod.Default;
    public bool RequiresCredentials => true;
    public bool AutoLogon => false;

    public Task<bool> IsAvailableAsync()
        => Task.FromResult(
            !securityConfiguration.ActiveDirectoryOnly
            && !securityConfiguration.DisableDefaultAuthentication);

    public async Task<ResolveUserResult> ResolveUserAsync(AuthenticationContext context)
    {
        // The login is tried as a user name first and then as an email, so a value matching both
        // resolves to the user-name match.
        var user = await userReadService.FindByNameAsync(context.Login)
                ?? await userReadService.FindByEmailAsync(context.Login);

        return user is not null
            ? ResolveUserResult.Found(user)
            : ResolveUserResult.NotFound();
    }

    public Task<AuthStrategyResult> ExternalAuthenticateAsync(MasterAppUser user, AuthenticationContext context)
        => Task.FromResult(AuthStrategyResult.NotRequired(user));
}
