/*
 * Writes authentication pipeline progress to the application logger. Each completed step is logged
 * at debug level with its step state, the context state and whether the run is resolved. Each
 * failed step is logged at error level with the exception and the strategy method. The end of a
 * finished run is logged at warning level with its state, strategy method and login.
 */
using Microsoft.Extensions.Logging;
using GalmeRo.Common.Enums;
using GalmeRo.UserAuthentication.Core;
using GalmeRo.UserAuthentication.Core.Enums;
using GalmeRo.UserAuthentication.Core.Models;
using GalmeRo.UserAuthentication.Core.Models.StepResults;
using System;
using System.Threading.Tasks;

namespace GalmeRo.UserAuthentication
{
    /// <summary>
    /// Logger-based audit observer for the authentication pipeline
    /// </summary>
    public sealed class AuthenticationPipelineLoggerObserver : IAuthenticationPipelineObserver
    {
        private readonly ILogger<AuthenticationPipelineLoggerObserver> _logger;

        public AuthenticationPipelineLoggerObserver(ILogger<AuthenticationPipelineLoggerObserver> logger)
        {
            _logger = logger;
        }

        public Task OnStepCompletedAsync(AuthenticationPipelineContext context, AuthenticationPipelineStep step, AuthenticationPipelineStepStateResult stepResult)
        {
            // State and IsResolved are read right after the step, which shows whether that step
            // ended the run.
            _logger.LogDebug("Authentication pipeline step completed: {Step}, stepState: {StepState}, state: {State}, resolved: {Resolved}",
                step, stepResult.StepState, context.State, context.IsResolved);
            return Task.CompletedTask;
        }

        public Task OnStepFailedAsync(AuthenticationPipelineContext context, AuthenticationPipelineStep step, Exception exception)
        {
            _logger.LogError(exception, "Authentication pipeline step failed: {Step}, strategy: {Strategy}, state: {State}",
                step, context.Strategy.Method, context.State);
            return Task.CompletedTask;
        }

        public Task OnPipelineCompletedAsync(AuthenticationPipelineContext context)
        {
            // Runs still InProgress at the end are not logged here.
            if (context.State == AuthenticationState.InProgress)
            {
                return Task.CompletedTask;
            }

            _logger.LogWarning("Authentication pipeline completed: state={State}, strategy={Strategy}, login={Login}",
                context.State, context.Strategy.Method, context.Request.Login);
            return Task.CompletedTask;
        }
    }
}
