using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using GalmeRo.EventHandling.Abstractions.Services;
using GalmeRo.EventHandling.Abstractions.Services.Internal;
using GalmeRo.EventHandling.Mappings;
using GalmeRo.EventHandling.Services;

namespace GalmeRo.EventHandling.Bootstrap;

/// <summary>
///     Extension methods for configuring EventHandling services in a service collection.
/// </summary>
public static class DependencyInjection
{
    /// <summary>
    ///     Adds all EventHandling services to the service collection.
    /// </summary>
    /// <param name="services">The service collection to configure.</param>
    /// <returns>The service collection for method chaining.</returns>
    public static IServiceCollection AddEventHandling(this IServiceCollection services)
    {
        // Registry, event bus and handler factory are singletons shared across requests; the data
        // services below are scoped.
        services.AddSingleton<IEventTypeRegistry, EventTypeRegistry>();

        // EventTypeInitializer runs as a hosted service, so it starts when the host starts.
        services.AddHostedService<EventTypeInitializer>();

        services.AddSingleton<IEventBus, EventBus>();

        // The bus keeps the subscription cache, so the provider lives as long as the bus.
        services.AddSingleton<IEventSubscriptionProvider, EventSubscriptionProvider>();

        // One observable per message type, shared by the publishers and the bus's observers.
        services.AddSingleton(typeof(InternalEventObservable<>));

        services.AddSingleton<IEventHandlerFactory, EventHandlerFactory>();

        services.AddScoped<ICustomEventTypeService, CustomEventTypeService>();
        services.AddScoped<IEventSubscriptionService, EventSubscriptionService>();
        services.AddScoped<IEventLogService, EventLogService>();
        services.AddScoped<IEventHandlerLogService, EventHandlerLogService>();

        services.AddSingleton<IJsonSchemaValidator, JsonSchemaValidator>();

        // Registers IHttpClientFactory for the HTTP handler.
        services.AddHttpClient(); // For HttpEventHandler

        return services;
    }

    /// <summary>
    ///     Adds AutoMapper profiles for EventHandling entities and DTOs.
    /// </summary>
    /// <param name="mc">The mapper configuration expression.</param>
    public static void RegisterEventHandlingMappingProfiles(this IMapperConfigurationExpression mc)
    {
        mc.AddProfile(new CustomEventTypeMappingProfile());
        mc.AddProfile(new EventHandlerLogMappingProfile());
        mc.AddProfile(new EventLogMappingProfile());
        mc.AddProfile(new EventSubscriptionMappingProfile());
    }
}
