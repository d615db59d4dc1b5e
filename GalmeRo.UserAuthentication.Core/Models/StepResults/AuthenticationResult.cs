/*
 * Final outcome returned to callers: overall state, the user if any, and a challenge scheme.
 */
using GalmeRo.Common.Enums;
using GalmeRo.Common.UserAuth;

namespace GalmeRo.UserAuthentication.Core.Models.StepResults;
public record AuthenticationResult(
    AuthenticationState State,
    MasterAppUser? CurrentUser = null,
    string? ChallengeScheme = null)
{
    /// <summary>
    /// True for any settled outcome except NotFound, so LockedOut gives true while InProgress gives
    /// false.
    /// </summary>
    public bool SuitableStrategy => State != AuthenticationState.InProgress && State != AuthenticationState.NotFound;
}
