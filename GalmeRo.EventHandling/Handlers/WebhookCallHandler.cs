/*
 * Sends an event log entry to an external HTTP endpoint described by the subscription's
 * HandlerConfiguration and turns the reply into an EventHandlerResult. It reads url, method
 * (fallback POST), includeEventData (fallback true) and optional headers. It rejects a missing or
 * non-absolute URL, posts a JSON payload, and reports 2xx as success and any other status as
 * failure, with the response body in the message. Exceptions are caught and returned as failures
 * instead of propagating.
 */
using System.Net.Http;
using System.Text;
using System.Text.Json;
using Microsoft.Extensions.Logging;
using GalmeRo.EventHandling.Abstractions.Models;
using GalmeRo.EventHandling.Abstractions.Services;

namespace GalmeRo.EventHandling.Handlers;

/// <summary>
/// Обработчик для вызова внешних Webhooks
/// </summary>
public class WebhookCallHandler : EventHandlerBase
{
    private readonly IHttpClientFactory _httpClientFactory;

    public WebhookCallHandler(
        IHttpClientFactory httpClientFactory,
        ILogger<WebhookCallHandler> logger)
        : base(logger)
    {
        _httpClientFactory = httpClientFactory ?? throw new ArgumentNullException(nameof(httpClientFactory));
    }

    protected override async Task<EventHandlerResult?> ExecuteHandlerAsync(
        EventLogModelEdit eventLog,
        EventSubscriptionModelEdit subscription,
        CancellationToken cancellationToken)
    {
        var url = GetConfigValue<string>(subscription.HandlerConfiguration, "url");
        var method = GetConfigValue<string>(subscription.HandlerConfiguration, "method", "POST");
        var includeEventData = GetConfigValue<bool>(subscription.HandlerConfiguration, "includeEventData", true);

        if (string.IsNullOrWhiteSpace(url))
        {
            return EventHandlerResult.FailureResult("Webhook URL is required in handler configuration");
        }

        // Only absolute URLs pass, so "/hooks/x" is rejected here before any request is made.
        if (!Uri.TryCreate(url, UriKind.Absolute, out var uri))
        {
            return EventHandlerResult.FailureResult($"Invalid webhook URL: {url}");
        }

        try
        {
            // Each call gets its own client, so headers added to DefaultRequestHeaders below
            // affect only this request.
            using var httpClient = _httpClientFactory.CreateClient();

            // System.Text.Json keeps the property names as written, so the body looks like
            // {"EventLogId":...}. With includeEventData false it carries only the id.
            object payload = includeEventData
                ? new
                {
                    EventLogId = eventLog.Id,
                    CustomEventTypeId = eventLog.CustomEventTypeId,
                    InternalEventMessageName = eventLog.InternalEventMessageName,
                    EventData = eventLog.EventData,
                    Metadata = eventLog.Metadata,
                    Timestamp = eventLog.CreatedOn
                }
                : new
                {
                    EventLogId = eventLog.Id
                };

            var content = new StringContent(
                JsonSerializer.Serialize(payload),
                Encoding.UTF8);
            // This replaces the text/plain type set by StringContent with application/json without
            // a charset parameter; the body bytes stay UTF-8.
            content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/json");

            // Добавляем custom headers из конфигурации
            if (subscription.HandlerConfiguration.TryGetValue("headers", out var headersObj))
            {
                // Headers are applied when the configured value is a Dictionary<string, object> or
                // a JSON object; any other shape is silently ignored. A null value is
                // passed on as a null header value.
                if (headersObj is Dictionary<string, object> headers)
                {
                    foreach (var header in headers)
                    {
                        // TryAddWithoutValidation returns false instead of throwing for names that
                        // belong on content, such as Content-Type, so those entries are dropped.
                        httpClient.DefaultRequestHeaders.TryAddWithoutValidation(
                            header.Key,
                            header.Value?.ToString());
                    }
                }
                else if (headersObj is JsonElement headersElement && headersElement.ValueKind == JsonValueKind.Object)
                {
                    foreach (var header in headersElement.EnumerateObject())
                    {
                        // JSON strings are passed as their raw text, while numbers, booleans and
                        // nested values use their JSON text, so 5 becomes "5" and true becomes
                        // "true".
                        httpClient.DefaultRequestHeaders.TryAddWithoutValidation(
                            header.Name,
                            header.Value.ValueKind is JsonValueKind.String or JsonValueKind.Null
                                ? header.Value.GetString()
                                : header.Value.ToString());
                    }
                }
            }

            Logger.LogInformation(
                "Calling webhook {Url} with method {Method} for event {EventLogId}",
                url,
                method,
                eventLog.Id);

            HttpResponseMessage response;
            // Method names match case-insensitively, so "post" works. GET sends no body, and any
            // other method fails before a request is sent.
            switch (method.ToUpperInvariant())
            {
                case "POST":
                    response = await httpClient.PostAsync(uri, content, cancellationToken);
                    break;
                case "PUT":
                    response = await httpClient.PutAsync(uri, content, cancellationToken);
                    break;
                case "GET":
                    response = await httpClient.GetAsync(uri, cancellationToken);
                    break;
                default:
                    return EventHandlerResult.FailureResult($"Unsupported HTTP method: {method}");
            }

            // The whole response body is read and embedded in the result message on both success
            // and failure.
            var responseContent = await response.Content.ReadAsStringAsync(cancellationToken);

            if (response.IsSuccessStatusCode)
            {
                return EventHandlerResult.SuccessResult(
                    $"Webhook called successfully. Status: {response.StatusCode}, Response: {responseContent}");
            }

            return EventHandlerResult.FailureResult(
                $"Webhook returned error status {response.StatusCode}: {responseContent}");
        }
        catch (Exception ex)
        {
            // This also catches cancellation and timeouts, which are reported as failures with the
            // exception message.
            Logger.LogError(ex, "Failed to call webhook {Url} for event {EventLogId}", url, eventLog.Id);
            return EventHandlerResult.FailureResult($"Failed to call webhook: {ex.Message}");
        }
    }
}
