/*
 * Carries what a strategy's external authentication produced: the user, the step state with its
 * message, an optional provider key and an optional challenge scheme. The static factories fix the
 * step state for each outcome, so callers pick an outcome instead of building the state
 * themselves.
 */
using Microsoft.AspNetCore.Identity;
using GalmeRo.Common.UserAuth;
using GalmeRo.UserAuthentication.Core.Enums;

namespace GalmeRo.UserAuthentication.Core.Models.StepResults;

public record AuthStrategyResult(
    MasterAppUser? User, 
    AuthenticationPipelineStepStateResult StepState, 
    string? ProviderKey,
    string? ChallengeScheme = null)
{
    /// <summary>
    /// Only this factory sets a provider key; every other outcome leaves it null.
    /// </summary>
    public static AuthStrategyResult Success(MasterAppUser user, string message = "", string? providerKey = null) =>
        new(user, new AuthenticationPipelineStepStateResult(AuthenticationPipelineStepState.AuthenticateSuccess, message), providerKey);
    public static AuthStrategyResult Skipped(MasterAppUser user) =>
        new(User: user, StepState: new AuthenticationPipelineStepStateResult(AuthenticationPipelineStepState.AuthenticateSkippedPreAuthenticated, ""), ProviderKey: null);

    /// <summary>
    /// Both Skipped and NotRequired map to InProgress through the mapper, so the pipeline is not
    /// settled by them.
    /// </summary>
    public static AuthStrategyResult NotRequired(MasterAppUser user) =>
        new(User: user, StepState: new AuthenticationPipelineStepStateResult(AuthenticationPipelineStepState.AuthenticateSkippedNotRequired, ""), ProviderKey: null);
    public static AuthStrategyResult InvalidCredentials(MasterAppUser? user, string message = "") =>
        new(User: user, StepState: new AuthenticationPipelineStepStateResult(AuthenticationPipelineStepState.AuthenticateInvalidCredentials, message), ProviderKey: null);
    /// <summary>
    /// No user is attached here; the scheme travels in ChallengeScheme, and the state maps to
    /// ChallengeRequired.
    /// </summary>
    public static AuthStrategyResult ChallengeRequired(string scheme) =>
        new(User: null, StepState: new AuthenticationPipelineStepStateResult(AuthenticationPipelineStepState.AuthenticateChallengeRequired, ""), ProviderKey: null, ChallengeScheme: scheme);
}
