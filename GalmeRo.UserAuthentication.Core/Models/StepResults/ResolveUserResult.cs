/*
 * Describes the outcome of resolving the request's user: the user found, the step state, whether
 * resolution already authenticated them, and any challenge scheme. The defaults are no user, the
 * Undefined state and not authenticated. Each factory overrides only what its outcome needs.
 */
using GalmeRo.Common.UserAuth;
using GalmeRo.UserAuthentication.Core.Enums;

namespace GalmeRo.UserAuthentication.Core.Models.StepResults;
public record ResolveUserResult
{
    public MasterAppUser? User { get; init; } = null;

    public AuthenticationPipelineStepStateResult StepState { get; init; } = new(
        AuthenticationPipelineStepState.Undefined,
        "");
    public bool IsAuthenticated { get; init; } = false;
    public string? ChallengeScheme { get; init; } = null;

    public static ResolveUserResult Found(MasterAppUser user) =>
        new()
        {
            User = user,
            StepState = new(AuthenticationPipelineStepState.ResolveUserFound, "")
        };
    /// <summary>
    /// This is the only factory that sets IsAuthenticated, and it takes the step state from the
    /// caller unchanged.
    /// </summary>
    public static ResolveUserResult FoundAndAuthenticated(MasterAppUser user, AuthenticationPipelineStepStateResult state) =>
        new()
        {
            User = user,
            IsAuthenticated = true,
            StepState = state
        };
    public static ResolveUserResult NotFound() =>
        new()
        {
            StepState = new(AuthenticationPipelineStepState.ResolveUserNotFound, "")
        };

    /// <summary>
    /// User stays null and the caller's state is stored as given, so the mapped outcome depends on
    /// the state passed in.
    /// </summary>
    public static ResolveUserResult InvalidCredentials(AuthenticationPipelineStepStateResult state) =>
        new()
        {
            StepState = state
        };
    public static ResolveUserResult ChallengeRequired(string scheme) =>
        new()
        {
            StepState = new(AuthenticationPipelineStepState.ResolveUserChallengeRequired, ""),
            ChallengeScheme = scheme
        };
}
