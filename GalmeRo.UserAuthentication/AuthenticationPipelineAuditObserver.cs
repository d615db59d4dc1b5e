/*
 * Writes login audit records through the audit service for two specific step outcomes and for the
 * end of each finished pipeline run. Step failures produce no record. At pipeline end every state
 * except InProgress is turned into a message and recorded in the success section. An unmapped
 * state throws, and the manager's observer loop then logs it instead of writing a record.
 */
using System.Threading.Tasks;
using GalmeRo.BusinessLogic.Abstractions.Models.Audit;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Constants;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Models.Enums;
using GalmeRo.UserAuthentication.Core;
using GalmeRo.UserAuthentication.Core.Enums;
using GalmeRo.UserAuthentication.Core.Models;
using GalmeRo.UserAuthentication.Core.Models.StepResults;
using System;

namespace GalmeRo.UserAuthentication
{
    /// <summary>
    /// Audit observer for the authentication pipeline. Encapsulates state-to-audit mapping
    /// and uses await-based dispatch (no inline async lambdas).
    /// </summary>
    public sealed class AuthenticationPipelineAuditObserver : IAuthenticationPipelineObserver
    {
        private readonly IAuditService _auditService;

        /// <summary>
        /// Creates an instance of audit observer for the authentication pipeline
        /// </summary>
        /// <param name="auditService">Audit service to insert authentication records</param>
        public AuthenticationPipelineAuditObserver(IAuditService auditService)
        {
            _auditService = auditService;
        }

        public async Task OnStepCompletedAsync(AuthenticationPipelineContext context, AuthenticationPipelineStep step, AuthenticationPipelineStepStateResult stepResult)
        {
            // Only the two states below are audited at step level; every other state falls through
            // without a record.
            switch (stepResult.StepState)
            {
                case AuthenticationPipelineStepState.ResolveUserNotFound:
                    // This state goes to the failure section. SignInInvalidCredentials uses the
                    // default success section.
                    await AddAuditRecordAsync(context, stepResult.Message, Sections.UserAuthenticationFail);
                    break;

                case AuthenticationPipelineStepState.SignInInvalidCredentials:
                    await AddAuditRecordAsync(context, stepResult.Message);
                    break;
            }
        }

        /// <summary>
        /// When the process fails we don't do any auditing.
        /// </summary>
        public Task OnStepFailedAsync(AuthenticationPipelineContext context, AuthenticationPipelineStep step, Exception exception)
        {
            return Task.CompletedTask;
        }

        public async Task OnPipelineCompletedAsync(AuthenticationPipelineContext context)
        {
            // A run still in progress when the pipeline ends gets no completion record.
            if (context.State == AuthenticationState.InProgress)
            {
                return;
            }

            // Each final state picks its own message template. For a lockout, credential
            // strategies also include the login that was typed. ChallengeRequired gets a fixed
            // text.
            var message = context.State switch
            {
                AuthenticationState.Success => AuditMessages.SuccessLoginTemplate(context.Request.UserAgent),
                AuthenticationState.NotFound => AuditMessages.InvalidLoginTemplate(context.Request.Login),
                AuthenticationState.LockedOut => context.Strategy.RequiresCredentials
                    ? AuditMessages.UserIsLockedOutAdTemplate(context.User.UserName, context.Request.Login!)
                    : AuditMessages.UserIsLockedOutTemplate(context.User.UserName),
                AuthenticationState.ExistingActiveSession => AuditMessages.CanNotSignInTemplate(context.User.UserName),
                AuthenticationState.InvalidLoginPassword => AuditMessages.InvalidLoginPasswordTemplate(context.Request.Login!),
                AuthenticationState.ChallengeRequired => "Auto logon",
                _ => throw new NotImplementedException()
            };

            await AddAuditRecordAsync(context, message);
        }

        /// <summary>
        /// The recorded name falls back to the request's login when no user was resolved, so
        /// not-found attempts still name the login tried. The section defaults to the success
        /// section unless a caller passes another.
        /// </summary>
        private async Task AddAuditRecordAsync(AuthenticationPipelineContext context, string message, Sections section = Sections.UserAuthenticationSuccess)
        {
            await _auditService.AddAuditRecordAsync(
                new AuthAuditRecord(
                    LoggableAction.Login,
                    section,
                    context.User?.UserName ?? context.Request.Login,
                    message,
                    context.Request.Ip,
                    context.User));
        }
    }
}
