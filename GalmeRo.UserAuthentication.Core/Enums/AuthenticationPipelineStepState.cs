/*
 * Lists the outcome each pipeline step can report, with Undefined at zero as the default value.
 * Each step owns its own numeric band: one to seven for user resolution, then the twenties,
 * thirties, forties and fifties for the later steps. The step a value belongs to can therefore be
 * read from its range.
 */
namespace GalmeRo.UserAuthentication.Core.Enums;

public enum AuthenticationPipelineStepState
{
    Undefined = 0,

    // ResolveUser → 1, 2, 3 etc.
    ResolveUserFound = 1,
    ResolveUserAuthenticated = 2,
    ResolveUserNotFound = 3,
    ResolveUserInvalidCredentials = 4,
    ResolveUserADAuthenticated = 5,
    ResolveUserADInvalidCredentials = 6,
    ResolveUserChallengeRequired = 7,

    // CheckLockOut → 20, 21
    CheckLockOutPassed = 20,
    CheckLockOutLockedOut = 21,

    // CheckActiveSession → 30, 31
    CheckActiveSessionPassed = 30,
    CheckActiveSessionExisting = 31,

    // Authenticate → 40, 41, 42, 43, 44
    AuthenticateSkippedPreAuthenticated = 40,
    AuthenticateSkippedNotRequired = 41,
    AuthenticateSuccess = 42,
    AuthenticateInvalidCredentials = 43,
    AuthenticateChallengeRequired = 44,

    // SignIn → 50, 51, 52
    SignInSuccess = 50,
    SignInInvalidCredentials = 51,
    SignInSkippedAlreadyAuthenticated = 52,
}
