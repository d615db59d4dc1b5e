using GalmeRo.Common.Enums;

namespace GalmeRo.Common.Models.Http;

/// <summary>
/// Settings of one request sent by IBasicHttpClient.
/// </summary>
public class HttpRequestConfig
{
    public HttpRequestMethod Method { get; set; }

    public HttpRequestContentType ContentType { get; set; }

    /// <summary>
    /// Timeout in seconds; 0 keeps the HttpClient default of 100 seconds.
    /// </summary>
    public int RequestTimeout { get; set; }

    public TimeSpan RequestTimeoutTimeSpan => RequestTimeout > 0
        ? TimeSpan.FromSeconds(RequestTimeout)
        : TimeSpan.FromSeconds(100);

    /// <summary>
    /// Media type of the request body; Undefined sends plain text.
    /// </summary>
    public string ContentTypeString => ContentType switch
    {
        HttpRequestContentType.ApplicationJson => "application/json",
        HttpRequestContentType.ApplicationXml => "application/xml",
        HttpRequestContentType.TextXml => "text/xml",
        _ => "text/plain"
    };
}
