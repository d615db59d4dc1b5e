/*
 * Pairs a pipeline step state with a message that defaults to empty.
 */
using GalmeRo.Common.UserAuth;
using GalmeRo.UserAuthentication.Core.Enums;

namespace GalmeRo.UserAuthentication.Core.Models.StepResults;

public record AuthenticationPipelineStepStateResult(AuthenticationPipelineStepState StepState, string Message = "");
