using System.Security.Claims;
using Microsoft.AspNetCore.Http;
using GalmeRo.Common.Constants;

namespace GalmeRo.Common.Extensions;

/// <summary>
/// Extension methods for HttpContext.
/// </summary>
public static class HttpContextExtensions
{
    /// <summary>
    /// Checks if the specified HttpContext is an API or Hub context.
    /// </summary>
    /// <param name="context">The HttpContext instance.</param>
    /// <returns>True if context is API or Hub context; otherwise, false.</returns>
    public static bool IsApiOrHubContext(this HttpContext context)
    {
        // True when either the API check or the hub check matches.
        return context.IsApiContext() || context.IsHubContext();
    }

    /// <summary>
    /// Checks if the specified HttpContext is a Hub context.
    /// </summary>
    /// <param name="context">The HttpContext instance.</param>
    /// <returns>True if context is Hub context; otherwise, false.</returns>
    public static bool IsHubContext(this HttpContext context)
    {
        // A "target" claim of "hub" classifies the request even when the path does not match.
        if (GetTargetClaim(context) == "hub")
        {
            return true;
        }

        // StartsWithSegments matches whole segments without regard to case, so "/agentHubX" does
        // not match but "/agenthub/negotiate" does.
        if (context.Request.Path.StartsWithSegments(Paths.DATA_EVENTS_PATH))
        {
            return true;
        }

        if (context.Request.Path.StartsWithSegments(Paths.AGENT_HUB_PATH))
        {
            return true;
        }

        if (context.Request.Path.StartsWithSegments(Paths.HOST_HUB_PATH))
        {
            return true;
        }

        if (context.Request.Path.StartsWithSegments(Paths.STUDIO_PATH))
        {
            return true;
        }

        if (context.Request.Path.StartsWithSegments(Paths.RUNNER_PATH))
        {
            return true;
        }

        if (context.Request.Path.StartsWithSegments(Paths.PROJECT_PATH))
        {
            return true;
        }

        if (context.Request.Path.StartsWithSegments(Paths.ATTACHMENT_FILE_HUB_PATH))
        {
            return true;
        }
        
        // Any new hub endpoint must be added to this list, or it is treated as a non-hub request.
        return false;
    }

    /// <summary>
    /// Checks if the specified HttpContext is an API context.
    /// </summary>
    /// <param name="context">The HttpContext instance.</param>
    /// <returns>True if context is API context; otherwise, false.</returns>
    public static bool IsApiContext(this HttpContext context)
    {
        // A "target" claim of "api" marks the request as API whatever the path.
        if (GetTargetClaim(context) == "api")
        {
            return true;
        }

        if (context.Request.Path.StartsWithSegments(Paths.API_PATH))
        {
            return true;
        }

        // The metrics endpoint is grouped with the API paths.
        if (context.Request.Path.StartsWithSegments(Paths.OTEL))
        {
            return true;
        }

        return false;
    }

    private static string? GetTargetClaim(HttpContext context)
    {
        // Only the first "target" claim is read, and an anonymous user yields null.
        return context.User.Claims.FirstOrDefault(f => f.Type == AuthenticationProviders.TARGET_CLAIM_NAME)?.Value;
    }
}
