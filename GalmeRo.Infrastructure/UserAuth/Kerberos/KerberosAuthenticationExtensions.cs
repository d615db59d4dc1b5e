/*
 * Registers the "KerberosAuthentication" scheme with an empty display name and a selector that
 * picks, for each request, which scheme authenticates it. API and hub traffic is forwarded to the
 * "Identity.Application" scheme, and every other path stays with the Kerberos handler.
 */
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using GalmeRo.Common.Extensions;

namespace GalmeRo.Infrastructure.UserAuth.Kerberos;

public static class KerberosAuthenticationExtensions
{
    public static AuthenticationBuilder AddKerberosAuthentication(this AuthenticationBuilder builder)
    {
        return builder.AddScheme<KerberosAuthenticationOptions, KerberosAuthenticationHandler>(
            "KerberosAuthentication",
            string.Empty,
            o => o.ForwardDefaultSelector = context =>
            {
                // This check comes first, so /dataevents is never forwarded, even when
                // IsApiOrHubContext would match it.
                if (context.Request.Path.StartsWithSegments(new PathString("/dataevents")))
                    return null;
                // StartsWithSegments compares whole segments and ignores case, so "/API/x" matches
                // "/api" but "/apiary" does not.
                if (context.IsApiOrHubContext()
                    || context.Request.Path.StartsWithSegments(new PathString("/status"))
                    || context.Request.Path.StartsWithSegments(new PathString("/token"))
                    || context.Request.Path.StartsWithSegments(new PathString("/api"))
                    || context.Request.Path.StartsWithSegments(new PathString("/agentHub"))
                    || context.Request.Path.StartsWithSegments(new PathString("/studioHub"))
                    || context.Request.Path.StartsWithSegments(new PathString("/hosts/token"))
                    || context.Request.Path.StartsWithSegments(new PathString("/hostHub"))
                    || context.Request.Path.StartsWithSegments(new PathString("/runnerHub"))
                    || context.Request.Path.StartsWithSegments(new PathString("/projectHub"))
                    || context.Request.Path.StartsWithSegments(new PathString("/attachmentFileHub")))
                    return "Identity.Application";
                // Returning null and returning this scheme's own name both leave the request with
                // the Kerberos handler, because no default forward target is set here.
                if (!context.Request.Path.StartsWithSegments(new PathString("/Identity/Account/Login")))
                    return null;
                return "KerberosAuthentication";
            });
    }
}
