/*
 * Authenticates requests from a Negotiate Authorization header, using a keytab path read from the
 * Active Directory settings service. HandleAuthenticateAsync checks the keytab setting first, then
 * the header, and then passes the stripped token to KerberosAuthTicketValidator. Every failure
 * becomes a failed result rather than an exception. A valid ticket yields a principal under this
 * scheme's name, and a challenge answers 401 with a Negotiate header so the client can retry with
 * a ticket.
 */
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Security.Claims;
using System.Security.Principal;
using System.Text.Encodings.Web;
using System.Threading.Tasks;
using Kerberos.NET;
using Kerberos.NET.Crypto;
using Microsoft.AspNetCore.Http;
using Microsoft.Net.Http.Headers;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Infrastructure.UserAuth.Kerberos
{
    public class KerberosAuthenticationHandler : AuthenticationHandler<KerberosAuthenticationOptions>
    {
        private readonly IActiveDirectorySettingsService _activeDirectorySettingsService;
        private readonly KerberosAuthTicketValidator _kerberosAuthTicketValidator;

        public KerberosAuthenticationHandler(
            IOptionsMonitor<KerberosAuthenticationOptions> options,
            ILoggerFactory logger,
            UrlEncoder encoder,
            IActiveDirectorySettingsService activeDirectorySettingsService,
            KerberosAuthTicketValidator kerberosAuthTicketValidator)
            : base(options, logger, encoder)
        {
            _activeDirectorySettingsService = activeDirectorySettingsService;
            _kerberosAuthTicketValidator = kerberosAuthTicketValidator;
        }

        protected override async Task<AuthenticateResult> HandleAuthenticateAsync()
        {
            // The setting is looked up on every request before the header is read, so a missing
            // path fails every request with the same message, whatever the header holds.
            var setting = await _activeDirectorySettingsService.GetByTypeAsync(SettingType.KerberosKeytabPath);
            var keytabPath = setting?.Value;
            if (string.IsNullOrEmpty(keytabPath))
                return AuthenticateResult.Fail("KeytabPath is empty");
            string authorization = Request.Headers[HeaderNames.Authorization];
            if (string.IsNullOrEmpty(authorization))
                return AuthenticateResult.Fail("Authorization header is empty");
            ClaimsIdentity claimsIdentity;
            try
            {
                // Strips the first 9 characters ("Negotiate".Length), so "Negotiate abc" yields
                // " abc" with the leading space kept. A shorter header fails authentication below.
                var token = authorization.Substring("Negotiate".Length);
                // A header of exactly "Negotiate" gives an empty token, for which the validator
                // returns null, and the request ends with "Invalid Kerberos ticket".
                claimsIdentity = await _kerberosAuthTicketValidator.Validate(token, keytabPath);
            }
            catch (NotSupportedException)
            {
                // NotSupportedException is caught ahead of the general handler. That handler turns
                // any other error, including the out-of-range error from a too-short header, into
                // a failure that carries the exception.
                return AuthenticateResult.Fail("NTLM is not supported");
            }
            catch (Exception ex)
            {
                return AuthenticateResult.Fail(ex);
            }
            // A ticket that validates but carries no name is still rejected.
            if (claimsIdentity == null || string.IsNullOrEmpty(claimsIdentity.Name))
                return AuthenticateResult.Fail("Invalid Kerberos ticket");
            return AuthenticateResult.Success(
                new AuthenticationTicket(new ClaimsPrincipal(claimsIdentity), Scheme.Name));
        }

        protected override Task HandleChallengeAsync(AuthenticationProperties properties)
        {
            // Only the status and the header are set, and no body is written.
            Response.StatusCode = 401;
            Response.Headers.Append(HeaderNames.WWWAuthenticate, "Negotiate");
            return Task.CompletedTask;
        }
    }
}
