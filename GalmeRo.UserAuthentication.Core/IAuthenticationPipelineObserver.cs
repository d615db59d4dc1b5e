/*
 * Declares the callbacks an observer receives while the pipeline runs. They fire after each step
 * completes with its state result, when a step throws, and once the whole pipeline finishes. Each
 * receives the shared pipeline context.
 */
using GalmeRo.UserAuthentication.Core.Enums;
using GalmeRo.UserAuthentication.Core.Models;
using GalmeRo.UserAuthentication.Core.Models.StepResults;

namespace GalmeRo.UserAuthentication.Core;

public interface IAuthenticationPipelineObserver
{
    Task OnStepCompletedAsync(AuthenticationPipelineContext context, AuthenticationPipelineStep step, 
        AuthenticationPipelineStepStateResult stepResult);
    Task OnStepFailedAsync(AuthenticationPipelineContext context, AuthenticationPipelineStep step, 
        Exception exception);
    Task OnPipelineCompletedAsync(AuthenticationPipelineContext context);
}
