/*
 * Plain result of one HTTP request: status code, body text and headers.
 */
namespace GalmeRo.Common.Models.Http;

/// <summary>
/// Response of IBasicHttpClient.SendRequestAsync.
/// </summary>
public class BasicHttpResponse
{
    public int StatusCode { get; set; }

    public string Content { get; set; }

    /// <summary>
    /// Each header name maps to a list, since one header can carry several values.
    /// </summary>
    public Dictionary<string, List<string>> Headers { get; set; }
}
