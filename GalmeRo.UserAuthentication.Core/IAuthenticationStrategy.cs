/*
 * Describes one authentication method: whether it needs credentials or supports auto-logon, and
 * whether it is currently available. It also defines how the request's user is resolved and how
 * that user is authenticated externally.
 */
using GalmeRo.BusinessLogic.Abstractions.Auth;
using GalmeRo.Common.Enums;
using GalmeRo.Common.UserAuth;
using GalmeRo.UserAuthentication.Core.Models.StepResults;

namespace GalmeRo.UserAuthentication.Core;

public interface IAuthenticationStrategy
{
    AuthenticationMethod Method { get; }

    bool RequiresCredentials { get; }
    bool AutoLogon { get; }

    Task<bool> IsAvailableAsync();

    Task<ResolveUserResult> ResolveUserAsync(AuthenticationContext context);
    Task<AuthStrategyResult> ExternalAuthenticateAsync(MasterAppUser user, AuthenticationContext context);
}
