/*
 * Collapses a detailed pipeline step state into the coarse AuthenticationState that callers see.
 * Failure and terminal states map to a concrete outcome. Every other value falls through to
 * InProgress, including Undefined and the passing or successful intermediate states.
 */
using GalmeRo.Common.Enums;

namespace GalmeRo.UserAuthentication.Core.Enums;

public static class AuthenticationPipelineStepStateMapper
{
    /// <summary>
    /// AuthenticateSuccess is not listed, so it yields InProgress; only SignInSuccess or
    /// SignInSkippedAlreadyAuthenticated yield Success. Invalid credentials from resolution, AD
    /// resolution, authentication or sign-in all become InvalidLoginPassword.
    /// </summary>
    public static AuthenticationState ToAuthenticationState(this AuthenticationPipelineStepState state) => state switch
    {
        AuthenticationPipelineStepState.ResolveUserNotFound
            => AuthenticationState.NotFound,

        AuthenticationPipelineStepState.ResolveUserInvalidCredentials or
        AuthenticationPipelineStepState.ResolveUserADInvalidCredentials
            => AuthenticationState.InvalidLoginPassword,

        AuthenticationPipelineStepState.CheckLockOutLockedOut
            => AuthenticationState.LockedOut,

        AuthenticationPipelineStepState.CheckActiveSessionExisting
            => AuthenticationState.ExistingActiveSession,

        AuthenticationPipelineStepState.AuthenticateInvalidCredentials
            => AuthenticationState.InvalidLoginPassword,

        AuthenticationPipelineStepState.SignInSuccess
            => AuthenticationState.Success,

        AuthenticationPipelineStepState.SignInInvalidCredentials
            => AuthenticationState.InvalidLoginPassword,
        AuthenticationPipelineStepState.SignInSkippedAlreadyAuthenticated
            => AuthenticationState.Success,
        AuthenticationPipelineStepState.ResolveUserChallengeRequired or
        AuthenticationPipelineStepState.AuthenticateChallengeRequired
            => AuthenticationState.ChallengeRequired,

        _ => AuthenticationState.InProgress
    };
}
