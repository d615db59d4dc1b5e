/*
 * Sends one HTTP request through a client from IHttpClientFactory and returns its body, status
 * code and headers as a BasicHttpResponse. SendRequestAsync applies the configured timeout and
 * adds query parameters via AddParametersToUri. It then picks a private helper by method, falling
 * back to GET for any method it does not list. POST and PUT send the body as UTF-8 text with the
 * configured content type.
 */
using GalmeRo.Common.Models.Http;
using GalmeRo.Common.Services.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace GalmeRo.Infrastructure.Http;

internal sealed class BasicHttpClient : IBasicHttpClient
{
    private readonly System.Net.Http.IHttpClientFactory _clientFactory;

    public BasicHttpClient(System.Net.Http.IHttpClientFactory clientFactory)
    {
        _clientFactory = clientFactory;
    }

    /// <summary>
    /// The response is disposed when this method returns, so the body is read into a string first.
    /// Only response.Headers are copied, so content headers such as Content-Type are not in
    /// Headers, and each header keeps all of its values as a list.
    /// </summary>
    public async Task<BasicHttpResponse> SendRequestAsync(
        GalmeRo.Common.Models.Http.HttpRequestConfig config, 
        string requestUri, 
        Dictionary<string, string> parameters, 
        string requetBody, 
        CancellationToken cancellationToken)
    {
        // Create HttpClient instance
        var client = _clientFactory.CreateClient();
        // Each call gets a new client from the factory, so a timeout set here applies only to this
        // request.
        client.Timeout = config.RequestTimeoutTimeSpan;

        // Construct the request URL with parameters
        var requestUrl = AddParametersToUri(requestUri, parameters);

        // Send the request
        using var response = config.Method switch
        {
            Common.Enums.HttpRequestMethod.Get => await GetAsync(client, requestUrl, cancellationToken),
            Common.Enums.HttpRequestMethod.Post => await PostAsync(client, requestUrl, requetBody, config.ContentTypeString, cancellationToken),
            Common.Enums.HttpRequestMethod.Put => await PutAsync(client, requestUrl, requetBody, config.ContentTypeString, cancellationToken),
            Common.Enums.HttpRequestMethod.Delete => await DeleteAsync(client, requestUrl, cancellationToken),
            _ => await GetAsync(client, requestUrl, cancellationToken),
        };

        // Read response content
        return new BasicHttpResponse
        {
            Content = await response.Content.ReadAsStringAsync(cancellationToken),
            StatusCode = (int)response.StatusCode,
            Headers = response.Headers.ToDictionary(k => k.Key, v => v.Value.ToList())
        };
    }

    #region private request methods

    private static async Task<System.Net.Http.HttpResponseMessage> GetAsync(
        System.Net.Http.HttpClient client, 
        string requestUri, 
        CancellationToken cancellationToken)
    {
        return await client.GetAsync(requestUri, cancellationToken);
    }

    private static async Task<System.Net.Http.HttpResponseMessage> PostAsync(
        System.Net.Http.HttpClient client, 
        string requestUri, 
        string requestBody, 
        string contentType, 
        CancellationToken cancellationToken)
    {
        var content = new System.Net.Http.StringContent(requestBody, System.Text.Encoding.UTF8, contentType);

        return await client.PostAsync(requestUri, content, cancellationToken);
    }

    private static async Task<System.Net.Http.HttpResponseMessage> PutAsync(
        System.Net.Http.HttpClient client, 
        string requestUri, 
        string requestBody, 
        string contentType, 
        CancellationToken cancellationToken)
    {
        var content = new System.Net.Http.StringContent(requestBody, System.Text.Encoding.UTF8, contentType);

        return await client.PutAsync(requestUri, content, cancellationToken);
    }

    private static async Task<System.Net.Http.HttpResponseMessage> DeleteAsync(
        System.Net.Http.HttpClient client,
        string requestUri,
        CancellationToken cancellationToken)
    {
        return await client.DeleteAsync(requestUri, cancellationToken);
    }

    // Helper method to add parameters to the URL
    private static string AddParametersToUri(string requestUrl, Dictionary<string, string> parameters)
    {
        var uriBuilder = new UriBuilder(requestUrl);

        // add parameters
        var query = HttpUtility.ParseQueryString(string.Empty);

        // With no parameters, any query already in requestUrl is kept; otherwise the new query
        // replaces it rather than adding to it.
        if (parameters != null && parameters.Count > 0)
        {
            foreach (var parameterPair in parameters)
            {
                query.Add(parameterPair.Key, parameterPair.Value);
            }
            // ToString URL-encodes keys and values and joins the pairs with '&', so {a: "1", b: "x
            // y"} gives a=1&b=x+y.
            uriBuilder.Query = query.ToString();
        }

        return uriBuilder.ToString();
    }
    #endregion
}
