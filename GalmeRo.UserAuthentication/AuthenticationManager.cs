/*
 * Runs one authentication attempt as a fixed sequence of steps over a shared
 * AuthenticationPipelineContext: resolve the user, check lockout, check for an active session,
 * authenticate, and sign in. Each step stores its outcome in the context's CurrentStepResult, and
 * the runner stops early once the context reports itself resolved. Registered observers are told
 * after each step completes or fails, and once more when the pipeline finishes. An observer's own
 * exception is logged and never breaks the attempt. The caller gets back the context's final
 * state, user and challenge scheme.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Master.Common;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Logging;
using GalmeRo.BusinessLogic.Abstractions.Auth;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Infrastructure.UserAuth;
using GalmeRo.UserAuthentication.Core;
using GalmeRo.UserAuthentication.Core.Enums;
using GalmeRo.UserAuthentication.Core.Models;
using GalmeRo.UserAuthentication.Core.Models.StepResults;

namespace GalmeRo.UserAuthentication
{
    /// <summary>
    /// Service that runs the authentication pipeline for an authentication strategy.
    /// </summary>
    public class AuthenticationManager : IAuthenticationManager
    {
        /// <summary>
        /// Service to manage claims of user.
        /// </summary>
        private readonly IClaimService _claimService;

        /// <summary>
        /// Configuration section for application security.
        /// </summary>
        private readonly SecurityConfiguration _securityConfiguration;

        /// <summary>
        /// Provide time of current datetime instance.
        /// </summary>
        private readonly IDateTimeProvider _dateTimeProvider;
        /// <summary>
        /// Used only by the lockout step, with the user set by ResolveUser.
        /// </summary>
        private readonly ILockOutManager _lockOutManager;
        /// <summary>
        /// Used in the sign-in step for credential sign-in and for the success handling that ends
        /// both sign-in branches.
        /// </summary>
        private readonly IMasterSignInManager _masterSignInManager;
        /// <summary>
        /// Notified in enumeration order for every step event and at pipeline end; an empty
        /// sequence makes every notification a no-op.
        /// </summary>
        private readonly IEnumerable<IAuthenticationPipelineObserver> _pipelineObservers;
        /// <summary>
        /// Read only in the sign-in step for strategies that do not require credentials, to look
        /// for an existing application cookie.
        /// </summary>
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly ILogger<AuthenticationManager> _logger;

        public AuthenticationManager(
            IClaimService claimService,
            SecurityConfiguration securityConfiguration,
            IDateTimeProvider dateTimeProvider,

            ILockOutManager lockOutManager,
            IMasterSignInManager masterSignInManager,
            IEnumerable<IAuthenticationPipelineObserver> pipelineObservers,
            IHttpContextAccessor httpContextAccessor,
            ILogger<AuthenticationManager> logger)
        {
            _claimService = claimService;
            this._securityConfiguration = securityConfiguration;
            this._dateTimeProvider = dateTimeProvider;
            _lockOutManager = lockOutManager;
            _masterSignInManager = masterSignInManager;
            _pipelineObservers = pipelineObservers;
            _httpContextAccessor = httpContextAccessor;
            _logger = logger;
        }

        /// <inheritdoc />
        public async Task<AuthenticationResult> TryAuthenticateAsync(
            IAuthenticationStrategy strategy,
            AuthenticationContext context)
        {
            // A fresh context per call carries all state between steps; the manager itself keeps
            // no per-attempt state.
            var ctx = new AuthenticationPipelineContext
            {
                Request = context,
                Strategy = strategy
            };

            // Order matters: the lockout and session checks need the user set by ResolveUser,
            // Authenticate reads IsPreAuthenticated, and SignIn reads the step state Authenticate
            // left behind.
            await RunPipelineAsync(ctx,
                (AuthenticationPipelineStep.ResolveUser, ResolveUserAsync),
                (AuthenticationPipelineStep.CheckLockOut, CheckLockOutAsync),
                (AuthenticationPipelineStep.CheckActiveSession, CheckActiveSessionAsync),
                (AuthenticationPipelineStep.Authenticate, AuthenticateAsync),
                (AuthenticationPipelineStep.SignIn, SignInAsync));

            // Reached only when no step threw; a step exception propagates before this call, so
            // observers then see the failure but no completion.
            await NotifyPipelineCompletedAsync(ctx);

            // ChallengeScheme may come from ResolveUser or be overwritten by the strategy in
            // Authenticate.
            return new AuthenticationResult(ctx.State, ctx.User, ctx.ChallengeScheme);
        }

        private async Task RunPipelineAsync(
            AuthenticationPipelineContext ctx,
            params (AuthenticationPipelineStep Step, Func<AuthenticationPipelineContext, Task> Action)[] steps)
        {
            foreach (var (step, action) in steps)
            {
                try
                {
                    // Steps run strictly one after another. Observers get the result the step just
                    // stored, before the resolved check, so the step that resolves the run is
                    // reported too.
                    await action(ctx);
                    await NotifyStepCompletedAsync(ctx, step, ctx.CurrentStepResult);
                }
                catch (Exception ex)
                {
                    // Failure observers run first, then the original exception is rethrown, so
                    // later steps and the completion notification are skipped.
                    await NotifyStepFailedAsync(ctx, step, ex);
                    throw;
                }

                // Checked after every step, including the last; whether a given step state
                // resolves the context is decided by the context, not here.
                if (ctx.IsResolved)
                {
                    break;
                }
            }
        }

        private async Task NotifyObserversAsync(Func<IAuthenticationPipelineObserver, Task> action)
        {
            // Observers are awaited one at a time, not in parallel.
            foreach (var observer in _pipelineObservers)
            {
                try
                {
                    await action(observer);
                }
                catch (Exception ex)
                {
                    // Swallowing the exception keeps one failing observer from stopping the
                    // remaining observers or failing the login.
                    _logger.LogError(ex, "Authentication pipeline observer {ObserverType} failed", observer.GetType().Name);
                }
            }
        }

        private async Task NotifyStepCompletedAsync(
            AuthenticationPipelineContext ctx,
            AuthenticationPipelineStep step,
            AuthenticationPipelineStepStateResult stepResult)
        {
            await NotifyObserversAsync(o => o.OnStepCompletedAsync(ctx, step, stepResult));
        }

        private async Task NotifyStepFailedAsync(
            AuthenticationPipelineContext ctx,
            AuthenticationPipelineStep step,
            Exception exception)
        {
            await NotifyObserversAsync(o => o.OnStepFailedAsync(ctx, step, exception));
        }

        private async Task NotifyPipelineCompletedAsync(AuthenticationPipelineContext ctx)
        {
            await NotifyObserversAsync(o => o.OnPipelineCompletedAsync(ctx));
        }

        /// <summary>
        /// Delegate to the strategy to find the user and get the challenge scheme.
        /// </summary>
        private async Task ResolveUserAsync(AuthenticationPipelineContext ctx)
        {
            // The strategy decides both who the user is and whether identification already counts
            // as authentication; that flag later lets Authenticate skip the external call.
            var resolved = await ctx.Strategy.ResolveUserAsync(ctx.Request);
            ctx.User = resolved.User;
            ctx.IsPreAuthenticated = resolved.IsAuthenticated;
            ctx.ChallengeScheme = resolved.ChallengeScheme;
            ctx.CurrentStepResult = resolved.StepState;
        }

        /// <summary>
        /// Checks if the user is locked out. Applies to all strategies.
        /// </summary>
        private Task CheckLockOutAsync(AuthenticationPipelineContext ctx)
        {
            // Both outcomes set a result with an empty message; the context decides whether the
            // locked-out state ends the run.
            if (_lockOutManager.IsLockedOut(ctx.User))
            {
                ctx.CurrentStepResult = new AuthenticationPipelineStepStateResult(AuthenticationPipelineStepState.CheckLockOutLockedOut, string.Empty);
            }
            else
            {
                ctx.CurrentStepResult = new AuthenticationPipelineStepStateResult(AuthenticationPipelineStepState.CheckLockOutPassed, string.Empty);
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Checks whether the user already has an active session, based on the last activity claim
        /// of the user and the configured session activity timeout.
        /// Applies to all strategies.
        /// </summary>
        private async Task CheckActiveSessionAsync(AuthenticationPipelineContext ctx)
        {
            // A timeout of zero or less disables the check, so the step passes.
            var sessionActivityTimeout = _securityConfiguration.SessionActivityTimeoutMinutes;
            if (sessionActivityTimeout > 0)
            {
                // Only the first claim of type LastActivityDate is used.
                var lastActivityClaim = (await _claimService.GetClaimsAsync(ctx.User.Id))
                    .FirstOrDefault(c => c.Type == "LastActivityDate");

                // A session counts as active only if the claim exists, parses with the invariant
                // culture and is still within the timeout. With 20 minutes, last activity 10:00
                // and now 10:15, 10:20 > 10:15 gives an existing session; at 10:25 it passes. A
                // missing or unparsable claim also passes.
                if (lastActivityClaim is not null
                    && DateTime.TryParse(lastActivityClaim.Value, System.Globalization.CultureInfo.InvariantCulture, out var lastActivity)
                    && lastActivity.AddMinutes(sessionActivityTimeout) > _dateTimeProvider.Now)
                {
                    ctx.CurrentStepResult = new AuthenticationPipelineStepStateResult(AuthenticationPipelineStepState.CheckActiveSessionExisting, string.Empty);
                    return;
                }
            }

            ctx.CurrentStepResult = new AuthenticationPipelineStepStateResult(AuthenticationPipelineStepState.CheckActiveSessionPassed, string.Empty);
        }

        /// <summary>
        /// Authenticates the user through the strategy, unless the user was already
        /// authenticated while being resolved. A state returned by the strategy is taken over
        /// together with its challenge scheme.
        /// </summary>
        private async Task AuthenticateAsync(AuthenticationPipelineContext ctx)
        {
            // decide whether authentication is done
            if (ctx.IsPreAuthenticated)
            {
                // No external call is made when the strategy already authenticated the user during
                // resolution.
                ctx.CurrentStepResult = new AuthenticationPipelineStepStateResult(AuthenticationPipelineStepState.AuthenticateSkippedPreAuthenticated, string.Empty);
            }
            else
            {
                var authResult = await ctx.Strategy.ExternalAuthenticateAsync(ctx.User, ctx.Request);

                // Undefined means the strategy gave no verdict, which is taken as success. Any
                // other state, including failures, replaces the result together with the
                // strategy's challenge scheme.
                if (authResult.StepState.StepState != AuthenticationPipelineStepState.Undefined)
                {
                    ctx.ChallengeScheme = authResult.ChallengeScheme;
                    ctx.CurrentStepResult = authResult.StepState;
                    return;
                }
                else
                {
                    ctx.CurrentStepResult = new AuthenticationPipelineStepStateResult(AuthenticationPipelineStepState.AuthenticateSuccess, string.Empty);
                }
            }
        }

        /// <summary>
        /// Signs the user into the system.
        /// </summary>
        /// <remarks>
        /// Strategies that require credentials route through <see cref="IMasterSignInManager"/>.
        /// System-initiated strategies reuse the existing cookie when present to avoid
        /// minting duplicate claims across sessions.
        /// </remarks>
        private async Task SignInAsync(AuthenticationPipelineContext ctx)
        {
            // Credential strategies always go through the sign-in manager; the other strategies
            // only look for an existing cookie before the shared success handling.
            if (ctx.Strategy.RequiresCredentials)
            {
                // Credential flow
                var signInResult = await _masterSignInManager.SignInAsync(ctx.User, ctx.Request, !ctx.IsPreAuthenticated && ctx.CurrentStepState != AuthenticationPipelineStepState.AuthenticateSuccess);

                // The third argument passed above is true only when the user was neither
                // pre-authenticated nor marked AuthenticateSuccess by the previous step. When the
                // manager reports a lockout, the failure reuses the CheckLockOutLockedOut state,
                // so it is reported like the earlier lockout check; any other failure becomes
                // SignInInvalidCredentials.
                if (!signInResult.Succeeded)
                {
                    ctx.CurrentStepResult = signInResult.IsLockedOut
                        ? new AuthenticationPipelineStepStateResult(AuthenticationPipelineStepState.CheckLockOutLockedOut, string.Empty)
                        : new AuthenticationPipelineStepStateResult(AuthenticationPipelineStepState.SignInInvalidCredentials, string.Empty);

                    // Returning here skips the claim update and the success handling.
                    return;
                }
            }
            else
            {
                // System-initiated flow (AD / AutoLogon) — cookie might already exist
                var httpContext = _httpContextAccessor.HttpContext;
                // Without an HTTP context there is no cookie to check, so the step goes on to the
                // success handling.
                if (httpContext is not null)
                {
                    // Checks only the Identity application cookie scheme.
                    var scheme = await httpContext.AuthenticateAsync(IdentityConstants.ApplicationScheme);

                    if (scheme.Succeeded && (scheme.Principal?.Identity?.IsAuthenticated ?? false))
                    {
                        // An already authenticated cookie ends the step without rewriting the
                        // AuthenticationMethod claim or repeating the success handling.
                        ctx.CurrentStepResult = new AuthenticationPipelineStepStateResult(AuthenticationPipelineStepState.SignInSkippedAlreadyAuthenticated, string.Empty);
                        return;
                    }
                }
            }

            // Stores the strategy's method, via ToString, as the user's AuthenticationMethod claim
            // before the success handling.
            await _claimService.UpdateClaimAsync(
                ctx.User.Id,
                "AuthenticationMethod",
                ctx.Strategy.Method.ToString());

            await _masterSignInManager.HandleSuccessfulLoginAsync(ctx.User, ctx.Request);
            // SignInSuccess is set only after both calls above have completed without throwing.
            ctx.CurrentStepResult = new AuthenticationPipelineStepStateResult(AuthenticationPipelineStepState.SignInSuccess, string.Empty);
        }
    }
}
