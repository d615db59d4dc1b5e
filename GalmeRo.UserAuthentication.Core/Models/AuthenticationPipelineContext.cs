using GalmeRo.BusinessLogic.Abstractions.Auth;
using GalmeRo.Common.Enums;
using GalmeRo.Common.UserAuth;
using GalmeRo.UserAuthentication.Core.Enums;
using GalmeRo.UserAuthentication.Core.Models.StepResults;

namespace GalmeRo.UserAuthentication.Core.Models;

/// <summary>
/// Shared state for one run of the sign-in pipeline; each stage writes its outcome to
/// CurrentStepResult, and State and IsResolved are derived from it on every read.
/// </summary>
public class AuthenticationPipelineContext
{
    // ── Required at construction ─────────────────────────────────────────────
    /// <summary>The raw authentication request. Available from pipeline start.</summary>
    public required AuthenticationContext Request { get; init; }

    /// <summary>The strategy selected for this request. Available from pipeline start.</summary>
    public required IAuthenticationStrategy Strategy { get; init; }

    // ── Set during pipeline execution ────────────────────────────────────────

    /// <summary>The resolved user. Null before resolution or if not found.</summary>
    public MasterAppUser? User { get; set; }

    /// <summary>The overall state derived from the current step result.</summary>
    public AuthenticationState State => CurrentStepResult.StepState.ToAuthenticationState();
    public AuthenticationPipelineStepState CurrentStepState => CurrentStepResult.StepState;
    /// <summary>
    /// Starts as Undefined, which maps to InProgress, so a fresh context is never resolved.
    /// </summary>
    public AuthenticationPipelineStepStateResult CurrentStepResult { get; set; } = new(AuthenticationPipelineStepState.Undefined, "");

    /// <summary>
    /// Only a settable flag here; nothing in this type sets or reads it.
    /// </summary>
    public bool IsPreAuthenticated { get; set; } = false;

    /// <summary>Populated when a challenge-response step is required.</summary>
    public string? ChallengeScheme { get; set; }

    /// <summary>True once the pipeline has reached a resolved state.</summary>
    public bool IsResolved => State != AuthenticationState.InProgress;
}
