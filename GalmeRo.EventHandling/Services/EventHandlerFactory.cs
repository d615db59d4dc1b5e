/*
 * Maps each EventHandlerTypes value to a newly built handler, resolving that handler's logger and
 * any other constructor dependencies from the injected service provider at creation time. Every
 * call to CreateHandler returns a new instance, so handlers are not shared between calls. Most
 * handlers also receive the provider itself, while the webhook handler gets only an
 * IHttpClientFactory and a logger.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using GalmeRo.EventHandling.Abstractions.Enums;
using GalmeRo.EventHandling.Abstractions.Services;
using GalmeRo.EventHandling.Handlers;

namespace GalmeRo.EventHandling.Services;

/// <summary>
/// Factory for creating event handlers based on handler type
/// </summary>
public class EventHandlerFactory : IEventHandlerFactory
{
    /// <summary>
    /// Used for every dependency lookup below and passed on to every handler except the webhook
    /// handler.
    /// </summary>
    private readonly IServiceProvider _serviceProvider;
    private readonly ILogger<EventHandlerFactory> _logger;

    public EventHandlerFactory(IServiceProvider serviceProvider, ILogger<EventHandlerFactory> logger)
    {
        _serviceProvider = serviceProvider;
        _logger = logger;
    }

    public IEventHandler CreateHandler(EventHandlerTypes handlerType)
    {
        _logger.LogDebug("Creating handler for type {HandlerType}", handlerType);

        // Each arm resolves its dependencies with GetRequiredService, which throws if a dependency
        // is not registered. A value with no arm, such as a newly added enum member, throws
        // NotSupportedException instead.
        return handlerType switch
        {
            EventHandlerTypes.StartWorkflow => new StartWorkflowHandler(_serviceProvider,
              _serviceProvider.GetRequiredService<ILogger<StartWorkflowHandler>>(),
              _serviceProvider.GetRequiredService<AutoMapper.IMapper>()),
            
            EventHandlerTypes.StartWorkItem => new StartWorkItemHandler(_serviceProvider,
              _serviceProvider.GetRequiredService<ILogger<StartWorkItemHandler>>(),
              _serviceProvider.GetRequiredService<AutoMapper.IMapper>()),
            
            EventHandlerTypes.SendNotification => new SendNotificationHandler(_serviceProvider,
              _serviceProvider.GetRequiredService<ILogger<SendNotificationHandler>>()),
            
            EventHandlerTypes.SendEmail => new SendEmailHandler(_serviceProvider,
              _serviceProvider.GetRequiredService<ILogger<SendEmailHandler>>()),
            
            EventHandlerTypes.WebhookCall => new WebhookCallHandler(_serviceProvider.GetRequiredService<IHttpClientFactory>(),
              _serviceProvider.GetRequiredService<ILogger<WebhookCallHandler>>()),
            
            EventHandlerTypes.AddToQueue => new AddToQueueHandler(_serviceProvider,
              _serviceProvider.GetRequiredService<ILogger<AddToQueueHandler>>()),
            
            EventHandlerTypes.CustomEventEmit => new CustomEventEmitHandler(_serviceProvider,
              _serviceProvider.GetRequiredService<ILogger<CustomEventEmitHandler>>()),
            
            _ => throw new NotSupportedException($"Handler type {handlerType} is not supported")
        };
    }
}
