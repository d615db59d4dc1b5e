using Microsoft.AspNetCore.Http;

namespace GalmeRo.Common.Extensions;

/// <summary>
/// Extension methods for <see cref="HttpRequest"/>.
/// </summary>
public static class RequestExtesions
{
    /// <summary>
    /// Checks if the specified <see cref="HttpRequest"/> is an AJAX request.
    /// </summary>
    /// <param name="request">The <see cref="HttpRequest" /> instance.</param>
    /// <returns><c>true</c> if the specified request is an AJAX request; otherwise, <c>false</c>.</returns>
    public static bool IsAjaxRequest(this HttpRequest? request)
    {
        // Both the header name and the value are compared using the current culture while ignoring
        // case. Any value of the header that equals "XMLHttpRequest" is enough.
        return request != null && request.Headers.Any(h => h.Key.Equals("X-Requested-With", StringComparison.CurrentCultureIgnoreCase)
                                                           && h.Value.Any(v => v.Equals("XMLHttpRequest", StringComparison.CurrentCultureIgnoreCase)));
    }
}
