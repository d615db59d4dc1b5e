/*
 * Sends an HTTP request built from a config, URI, parameter dictionary and body, returning a
 * BasicHttpResponse; the call can be cancelled.
 */
using GalmeRo.Common.Models.Http;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace GalmeRo.Common.Services.Abstractions;

public interface IBasicHttpClient
{
    Task<BasicHttpResponse> SendRequestAsync(HttpRequestConfig config, string requestUri, Dictionary<string, string> parameters, string requetBody, CancellationToken cancellationToken);
}
