/*
 * Binds the options class for each external source to its own section under
 * EventHandling:ExternalSources and registers the matching listener as a hosted service, so every
 * listener starts and stops with the host and reads its settings through IOptions. Registration
 * does not depend on any setting, so the email and Kafka services are always constructed and
 * started. Each of these two services checks its own Enabled flag when it runs and returns at once
 * when the flag is off.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using GalmeRo.EventHandling.ExternalSources.Email;
using GalmeRo.EventHandling.ExternalSources.Kafka;
using GalmeRo.EventHandling.ExternalSources.RabbitMQ;
using GalmeRo.EventHandling.ExternalSources.Telegram;

namespace GalmeRo.EventHandling.Bootstrap;

/// <summary>
/// Extension methods for registering external event source services
/// </summary>
public static class ExternalSourcesServiceCollectionExtensions
{
    /// <summary>
    /// Add external event source listeners (Email, RabbitMQ, Kafka, Telegram)
    /// </summary>
    public static IServiceCollection AddExternalEventSources(this IServiceCollection services, IConfiguration configuration)
    {
        // Email listener
        services.Configure<EmailConfiguration>(
            configuration.GetSection("EventHandling:ExternalSources:Email"));
        // AddHostedService adds the listener as a singleton IHostedService. The host starts it
        // once at startup and cancels it at shutdown.
        services.AddHostedService<EmailListenerService>();

        // Kafka consumer
        services.Configure<KafkaConfiguration>(
            configuration.GetSection("EventHandling:ExternalSources:Kafka"));
        services.AddHostedService<KafkaConsumerService>();

        // RabbitMQ consumer
        services.Configure<RabbitMqConfiguration>(
            configuration.GetSection("EventHandling:ExternalSources:RabbitMQ"));
        services.AddHostedService<RabbitMqConsumerService>();

        // Telegram webhook receiver
        services.Configure<TelegramConfiguration>(
            configuration.GetSection("EventHandling:ExternalSources:Telegram"));
        services.AddHostedService<TelegramWebhookService>();

        return services;
    }
}
