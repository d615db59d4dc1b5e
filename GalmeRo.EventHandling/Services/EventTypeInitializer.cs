using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

using GalmeRo.EventHandling.Abstractions.Services;
using GalmeRo.EventHandling.Events.Internal;

namespace GalmeRo.EventHandling.Services;

/// <summary>
/// Runs once at host startup to fill the event type registry before subscriptions are used.
/// </summary>
public sealed class EventTypeInitializer : IHostedService
{
	private readonly IServiceProvider _serviceProvider;
	private readonly IEventTypeRegistry _eventTypeRegistry;
	private readonly ILogger<EventTypeInitializer> _logger;
	
	public EventTypeInitializer(
		IServiceProvider serviceProvider,
		IEventTypeRegistry eventTypeRegistry,
		ILogger<EventTypeInitializer> logger)
	{
		_serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
		_eventTypeRegistry = eventTypeRegistry ?? throw new ArgumentNullException(nameof(eventTypeRegistry));
		_logger = logger ?? throw new ArgumentNullException(nameof(logger));
	}
	
	public async Task StartAsync(CancellationToken cancellationToken)
	{
		_logger.LogInformation("Initializing event types...");
		
		// Register all internal system events
		RegisterInternalEventTypes();
		
		// Load and register all custom event types from database
		await LoadCustomEventTypesAsync(cancellationToken);
		
		// Wire the stored subscriptions to the internal events, which otherwise happens only when a
		// subscription changes
		await SubscribeToInternalEventsAsync();
		
		_logger.LogInformation("Event types initialization completed");
	}
	
	private void RegisterInternalEventTypes()
	{
		// Register all internal event types that can be used in subscriptions
		_eventTypeRegistry.RegisterInternalEventType("WorkItemCompleted", typeof(WorkItemCompletedEvent));
		_eventTypeRegistry.RegisterInternalEventType("WorkItemFailed", typeof(WorkItemFailedEvent));
		_eventTypeRegistry.RegisterInternalEventType("WorkflowCompleted", typeof(WorkflowCompletedEvent));
		_eventTypeRegistry.RegisterInternalEventType("WorkflowFailed", typeof(WorkflowFailedEvent));
		
		// The count is fixed and must be kept equal to the number of registrations above.
		_logger.LogInformation("Registered {Count} system event types", 4);
	}
	
	private async Task LoadCustomEventTypesAsync(CancellationToken cancellationToken)
	{
		// Create a scope to resolve scoped services
		using var scope = _serviceProvider.CreateScope();
		var customEventTypeService = scope.ServiceProvider.GetRequiredService<ICustomEventTypeService>();
		
		try
		{
			var activeCustomEventTypes = await customEventTypeService.GetAllActiveAsync(cancellationToken);
			
			foreach (var customEventType in activeCustomEventTypes)
			{
				// Any type that fails validation here throws, and the catch below ends the loop,
				// leaving later types unregistered.
				_eventTypeRegistry.RegisterCustomEventType(
					customEventType.Id,
					customEventType.Name,
					customEventType.DataSchema);
			}
			
			_logger.LogInformation("Loaded and registered {Count} custom event types", activeCustomEventTypes.Count);
		}
		catch (Exception ex)
		{
			// Errors are logged and swallowed so startup continues with only the internal event
			// types registered.
			_logger.LogError(ex, "Error loading custom event types from database");
		}
	}
	
	private async Task SubscribeToInternalEventsAsync()
	{
		try
		{
			// No token is passed: the observers keep the one given here for every later message.
			await _serviceProvider.GetRequiredService<IEventBus>().RefreshInternalSubscriptionsAsync();
		}
		catch (Exception ex)
		{
			// Logged and swallowed like the custom type loading, so startup continues without them.
			_logger.LogError(ex, "Error subscribing stored event subscriptions to internal events");
		}
	}
	
	public Task StopAsync(CancellationToken cancellationToken)
	{
		_logger.LogInformation("Stopping event type initializer");
		return Task.CompletedTask;
	}
}
