/*
 * Runs event handlers for two kinds of events and records each run in event logs and handler logs.
 * Custom events enter through PublishCustomEventAsync, which checks the payload against the type's
 * data schema and then runs that type's stored subscriptions. Internal messages enter through
 * observers attached by RefreshInternalSubscriptionsAsync, one per stored subscription, and each
 * matching message runs that one subscription. Both paths create an event log, move it to
 * Processing, run the active subscriptions that have a defined handler type one after another, and
 * then set Failed or Processed by reading back the handler logs. Subscribe and Unsubscribe keep a
 * separate in-memory list of delegates per event type.
 */
using System.Collections.Concurrent;
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using GalmeRo.EventHandling.Abstractions.Enums;
using GalmeRo.EventHandling.Abstractions.Models;
using GalmeRo.EventHandling.Abstractions.Models.Messages;
using GalmeRo.EventHandling.Abstractions.Services;
using GalmeRo.EventHandling.Abstractions.Services.Internal;
using GalmeRo.EventHandling.Events;
using System.Reflection;

namespace GalmeRo.EventHandling.Services;

public sealed class EventBus : IEventBus
{
	private readonly IServiceProvider _serviceProvider;
	private readonly IServiceScopeFactory _scopeFactory;
	private readonly IEventTypeRegistry _eventTypeRegistry;
	private readonly IEventHandlerFactory _handlerFactory;
	private readonly ILogger<EventBus> _logger;
	private readonly IEventSubscriptionProvider _eventSubscriptionProvider;
	private readonly IJsonSchemaValidator _jsonSchemaValidator;
	/// <summary>
	/// Observers attached by SubscribeAsync are kept here so the next refresh can detach them and
	/// start again from an empty bag.
	/// </summary>
	private readonly ConcurrentBag<IInternalEventObserver> _observers = [];
	/// <summary>
	/// Holds the delegates added by Subscribe, keyed by event type. When a type already has an
	/// entry, its list is changed in place, so subscribing the same delegate twice adds it twice.
	/// </summary>
	private readonly ConcurrentDictionary<Type, List<Delegate>> _customSubscriptions = new();

	public EventBus(
		IServiceProvider serviceProvider,
		IServiceScopeFactory scopeFactory,
		IEventTypeRegistry eventTypeRegistry,
		IEventHandlerFactory handlerFactory,
		ILogger<EventBus> logger,
		IEventSubscriptionProvider eventSubscriptionProvider,
		IJsonSchemaValidator jsonSchemaValidator)
	{
		_serviceProvider = serviceProvider;
		_scopeFactory = scopeFactory;
		_eventTypeRegistry = eventTypeRegistry;
		_handlerFactory = handlerFactory;
		_logger = logger;
		_eventSubscriptionProvider = eventSubscriptionProvider;
		_jsonSchemaValidator = jsonSchemaValidator;
	}

	/// <summary>
	/// Calling this again replaces the observers instead of adding to them, because the old ones
	/// are detached and the bag is emptied before new ones are created.
	/// </summary>
	public async Task RefreshInternalSubscriptionsAsync(CancellationToken cancellationToken = default)
	{
		// remove previous subscriptions
		UnsubscribeFromInternalEvents();

		// subscribe (again) to internal events
		await SubscribeToInternalEventsAsync(cancellationToken);
	}

	public async Task PublishCustomEventAsync(
		long customEventTypeId,
		string eventData,
		Dictionary<string, object>? metadata = null,
		CancellationToken cancellationToken = default)
	{
		// The argument checks sit outside the try, so these exceptions are thrown without the
		// error log that the catch below writes.
		if (customEventTypeId <= 0)
			throw new ArgumentException("Custom event type ID must be greater than 0", nameof(customEventTypeId));

		if (string.IsNullOrWhiteSpace(eventData))
			throw new ArgumentException("Event data cannot be null or empty", nameof(eventData));

		try
		{
			var eventTypeInfo = _eventTypeRegistry.GetCustomEventType(customEventTypeId);
			if (eventTypeInfo == null)
				throw new InvalidOperationException($"Custom event type with ID {customEventTypeId} is not registered");

			_logger.LogInformation("Publishing custom event {EventTypeName} (ID: {CustomEventTypeId})", eventTypeInfo.Name, customEventTypeId);

			// The log services are scoped, so each publish takes them from its own scope.
			using var scope = _scopeFactory.CreateScope();
			var eventLogService = scope.ServiceProvider.GetRequiredService<IEventLogService>();
			var handlerLogService = scope.ServiceProvider.GetRequiredService<IEventHandlerLogService>();

			// 1. Create event log
			var eventLog = new EventLogModelNew
			{
				CustomEventTypeId = customEventTypeId,
				EventData = eventData,
				Metadata = metadata != null ? JsonSerializer.Serialize(metadata) : null,
				Status = EventStatus.Created
			};

			// The log is stored before schema validation, so even a rejected payload leaves a
			// record. That record ends as Failed, with the schema errors joined by "; " as its
			// message.
			var createdLog = await eventLogService.CreateAsync(eventLog, cancellationToken);

			// A payload that does not match the type's data schema fails its log and runs no handler.
			var schemaErrors = await _jsonSchemaValidator.ValidateAsync(eventData, eventTypeInfo.DataSchema, cancellationToken);
			if (schemaErrors.Count > 0)
			{
				await eventLogService.UpdateStatusAsync(createdLog.Id, EventStatus.Failed, string.Join("; ", schemaErrors), cancellationToken);
				return;
			}

			// 2. Find matching subscriptions
			var subscriptions = await _eventSubscriptionProvider.ListCustomSubscriptionsAsync(customEventTypeId, cancellationToken);
			// With no subscriptions the log goes straight from Created to Processed and never
			// passes through Processing.
			if (subscriptions.Count == 0)
			{
				_logger.LogInformation("No subscriptions found for custom event {EventTypeName}", eventTypeInfo.Name);
				await eventLogService.UpdateStatusAsync(createdLog.Id, EventStatus.Processed, null, cancellationToken);
				return;
			}

			// 3. Process event asynchronously
			await eventLogService.UpdateStatusAsync(createdLog.Id, EventStatus.Processing, null, cancellationToken);

			// 4. Execute handlers
			await ExecuteHandlersAsync(createdLog, subscriptions, handlerLogService, cancellationToken);

			// 5. Finalize status
			var hasErrors = (await handlerLogService.GetByEventLogIdAsync(createdLog.Id, cancellationToken)).Any(h => h.Status == HandlerExecutionStatus.Failed);
			// The outcome is read back from the stored handler logs rather than returned by
			// ExecuteHandlersAsync. A single Failed entry, for example two Success and one Failed,
			// marks the whole event Failed.
			await eventLogService.UpdateStatusAsync(createdLog.Id, hasErrors ? EventStatus.Failed : EventStatus.Processed, null, cancellationToken);

			_logger.LogInformation("Custom event {EventTypeName} published successfully", eventTypeInfo.Name);
		}
		catch (Exception ex)
		{
			// Any failure after the argument checks, including an unregistered type, is logged
			// here and rethrown. An event log that was already created keeps whatever status it
			// last reached.
			_logger.LogError(ex, "Error publishing custom event with ID {CustomEventTypeId}", customEventTypeId);
			throw;
		}
	}

	public void Subscribe<TEvent>(Func<TEvent, CancellationToken, Task> handler)
		where TEvent : IEvent
	{
		if (handler == null)
			throw new ArgumentNullException(nameof(handler));

		var eventType = typeof(TEvent);

		// For a new type this creates a one-item list; otherwise it appends to the existing list
		// and returns that same instance.
		_customSubscriptions.AddOrUpdate(
			eventType,
			_ => [handler],
			(_, handlers) =>
			{
				handlers.Add(handler);
				return handlers;
			});

		_logger.LogInformation("Subscribed handler to event type {EventType}", eventType.Name);
	}

	public void Unsubscribe<TEvent>(Func<TEvent, CancellationToken, Task> handler)
		where TEvent : IEvent
	{
		if (handler == null)
			throw new ArgumentNullException(nameof(handler));

		var eventType = typeof(TEvent);

		if (_customSubscriptions.TryGetValue(eventType, out var handlers))
		{
			// List.Remove drops only the first matching delegate, so a handler subscribed twice
			// needs two Unsubscribe calls. The type's entry is removed once its list is empty, and
			// the log line is written whenever the type had an entry, even if the delegate was not
			// in it.
			handlers.Remove(handler);

			if (handlers.Count == 0)
			{
				_customSubscriptions.TryRemove(eventType, out _);
			}

			_logger.LogInformation("Unsubscribed handler from event type {EventType}", eventType.Name);
		}
	}

	private async Task SubscribeToInternalEventsAsync(CancellationToken cancellationToken)
	{
		var eventMessageTypeInfos = ListInternalEventMessageTypes();
		// Only these three message types are wired up; any other concrete message class found by
		// the scan gets no subscription.
		foreach (var eventMessageTypeInfo in eventMessageTypeInfos.Where(x => x != null))
		{
			if (eventMessageTypeInfo == typeof(WorkflowStateChangedMessage))
				await SubscribeAsync<WorkflowStateChangedMessage>(cancellationToken);
			else if (eventMessageTypeInfo == typeof(WorkStateChangedMessage))
				await SubscribeAsync<WorkStateChangedMessage>(cancellationToken);
			else if (eventMessageTypeInfo == typeof(DataQueueStateChangedMessage))
				await SubscribeAsync<DataQueueStateChangedMessage>(cancellationToken);
		}
	}

	private void UnsubscribeFromInternalEvents()
	{
		var eventMessageTypeInfos = ListInternalEventMessageTypes();
		var eventMessageTypeNames = eventMessageTypeInfos.Select(x => x.Name).ToList();
		foreach (var eventMessageTypeName in eventMessageTypeNames)
		{
			// Cache entries are cleared by the type's simple Name, the same key that
			// SubscribeAsync passes to ListSubscriptionsAsync.
			_eventSubscriptionProvider.ClearCache(eventMessageTypeName);
		}

		foreach (var observer in _observers)
		{
			observer.Unsubscribe();
		}

		_observers.Clear();
	}

	private static List<TypeInfo> ListInternalEventMessageTypes()
	{
		// Scans only the assembly that declares IInternalEventMessage for concrete classes
		// implementing it, so message types in other assemblies are not found.
		return [.. typeof(IInternalEventMessage)
			.Assembly
			.DefinedTypes
			.Where(x => !x.IsAbstract && x.IsClass && typeof(IInternalEventMessage).IsAssignableFrom(x))];
	}

	private async Task SubscribeAsync<TMessage>(
		CancellationToken cancellationToken)
		where TMessage : class, IInternalEventMessage
	{
		// Subscriptions without an internal message name are dropped here, since
		// HandleInternalEventAsync throws on them.
		var eventSubscriptions = (await _eventSubscriptionProvider.ListSubscriptionsAsync(typeof(TMessage).Name, cancellationToken))
			.Where(x => !string.IsNullOrEmpty(x.InternalEventMessageName));

		foreach (var eventSubscription in eventSubscriptions)
		{
			// Each subscription gets its own observer, so a message type with three subscriptions
			// gets three observers, each testing its own filter.
			var eventObservable = _serviceProvider.GetRequiredService<InternalEventObservable<TMessage>>();
			var eventObserver = new InternalEventObserver<TMessage>(
				eventHandler: async (message) =>
				{
					// Both the entity id and the numeric status must match. For example, a
					// subscription on entity 42 with status 3 fires for EntityId 42 and
					// StatusAsNumber 3, but not for 42 with status 2. The token passed on is the
					// one given at subscribe time.
					if (message.EntityId == eventSubscription.ObservableEntityId &&
						message.StatusAsNumber == eventSubscription.ObservableEntityStatus)
					{
						await HandleInternalEventAsync(eventSubscription, cancellationToken);
					}
				})
				.Subscribe(eventObservable);

			_observers.Add(eventObserver);
		}
	}

	// based on already existing subscription
	// message should be sent for event
	private async Task HandleInternalEventAsync(
		EventSubscriptionModelEdit subscription,
		CancellationToken cancellationToken = default)
	{
		if (subscription == null)
			throw new ArgumentException("Subscription should be defined", nameof(subscription));

		if (string.IsNullOrEmpty(subscription.InternalEventMessageName))
			throw new ArgumentException("Internal event message name should be defined", nameof(subscription));

		try
		{
			using var scope = _scopeFactory.CreateScope();
			var eventLogService = scope.ServiceProvider.GetRequiredService<IEventLogService>();
			var handlerLogService = scope.ServiceProvider.GetRequiredService<IEventHandlerLogService>();

			// 1. Create event log
			var eventLog = new EventLogModelNew
			{
				CustomEventTypeId = default,
				InternalEventMessageName = subscription.InternalEventMessageName,
				EventData = string.Empty,
				Metadata = null,
				Status = EventStatus.Created
			};

			// This log has the default custom type id (0) and empty event data, so it is
			// identified only by the message name. No schema check applies here.
			var createdLog = await eventLogService.CreateAsync(eventLog, cancellationToken);

			// 2. Process event asynchronously
			await eventLogService.UpdateStatusAsync(createdLog.Id, EventStatus.Processing, null, cancellationToken);

			// 3. Execute handlers (not-static)
			await ExecuteHandlersAsync(createdLog, [subscription], handlerLogService, cancellationToken);

			// 5. Finalize status
			var hasErrors = (await handlerLogService.GetByEventLogIdAsync(createdLog.Id, cancellationToken)).Any(h => h.Status == HandlerExecutionStatus.Failed);
			// A subscription that is inactive or has an Undefined handler type is filtered out in
			// ExecuteHandlersAsync and leaves no handler log, so the event ends as Processed.
			await eventLogService.UpdateStatusAsync(createdLog.Id, hasErrors ? EventStatus.Failed : EventStatus.Processed, null, cancellationToken);

			_logger.LogInformation("Message {InternalEventMessageName} published successfully", subscription.InternalEventMessageName);
		}
		catch (Exception ex)
		{
			_logger.LogError(ex, "Error publishing event with message {InternalEventMessageName}", subscription.InternalEventMessageName);
			throw;
		}
	}

	private async Task ExecuteHandlersAsync(
		EventLogModelEdit eventLog,
		IReadOnlyCollection<EventSubscriptionModelEdit> subscriptions,
		IEventHandlerLogService handlerLogService,
		CancellationToken cancellationToken)
	{
		// Order handlers by priority
		var orderedSubscriptions = subscriptions
			.Where(s => s.IsActive)
			.OrderByDescending(s => s.Priority)
			.ToList();

		// The count is taken before Undefined handler types are removed, so it can be larger than
		// the number of handlers actually run.
		_logger.LogInformation("Executing {Count} handler(s) for event {EventLogId}", orderedSubscriptions.Count, eventLog.Id);

		// Execute isolated custom handlers
		var customSubscriptions = orderedSubscriptions.Where(x => x.HandlerType != EventHandlerTypes.Undefined).ToList();
		// Handlers run one at a time in descending priority: priorities 1, 10 and 5 run as 10, 5,
		// 1. Equal priorities keep their input order because OrderByDescending is stable.
		foreach (var subscription in customSubscriptions)
		{
			// Handler exceptions are caught inside, so a failing handler does not stop the ones
			// after it. Only failures outside that catch, such as creating the handler log,
			// propagate and end the loop.
			await ExecuteSingleHandlerAsync(eventLog, subscription, handlerLogService, cancellationToken);
		}
	}

	private async Task ExecuteSingleHandlerAsync(EventLogModelEdit eventLog, EventSubscriptionModelEdit subscription, IEventHandlerLogService handlerLogService, CancellationToken cancellationToken)
	{
		// Timing starts before the handler log is written, so the reported duration includes the
		// log create and the Running update.
		var stopwatch = System.Diagnostics.Stopwatch.StartNew();

		// Log handler execution start.
		var handlerLog = new EventHandlerLogModelNew
		{
			EventLogId = eventLog.Id,
			EventSubscriptionId = subscription.Id,
			Status = HandlerExecutionStatus.Pending,
			StartedDate = DateTime.UtcNow,
			RetryCount = 0
		};

		// This call sits outside the try, so a failure here is not recorded as a Failed handler
		// log and propagates to the caller.
		var createdHandlerLog = await handlerLogService.CreateAsync(handlerLog, cancellationToken);

		try
		{
			await handlerLogService.UpdateStatusAsync(createdHandlerLog.Id, HandlerExecutionStatus.Running, null, null, cancellationToken);

			// Create and execute handler
			var handler = _handlerFactory.CreateHandler(subscription.HandlerType);
			// A handler can report failure in two ways: by returning Success false with its own
			// message, or by throwing. A throw is recorded by the catch below as Failed, with the
			// message prefixed by "Exception: ".
			var result = await handler.HandleAsync(eventLog, subscription, cancellationToken);

			stopwatch.Stop();

			// Update handler log with result
			await handlerLogService.UpdateStatusAsync(
				createdHandlerLog.Id,
				result.Success ? HandlerExecutionStatus.Success : HandlerExecutionStatus.Failed,
				result.ErrorMessage,
				result.ResultData,
				cancellationToken);

			_logger.LogInformation("Handler {HandlerType} for subscription {SubscriptionId} completed in {Duration}ms with status {Status}",
				subscription.HandlerType, subscription.Id, stopwatch.ElapsedMilliseconds,
				result.Success ? "Success" : "Failed");
		}
		catch (Exception ex)
		{
			stopwatch.Stop();

			_logger.LogError(ex, "Error executing handler {HandlerType} for subscription {SubscriptionId}", subscription.HandlerType, subscription.Id);

			// A thrown failure stores no result data. This Failed status is what the caller's
			// hasErrors check later reads.
			await handlerLogService.UpdateStatusAsync(
				createdHandlerLog.Id,
				HandlerExecutionStatus.Failed,
				$"Exception: {ex.Message}",
				null,
				cancellationToken);
		}
	}
}
