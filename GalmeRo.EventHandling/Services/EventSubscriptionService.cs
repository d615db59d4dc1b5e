/*
 * Manages stored event subscriptions: loading one by ID, creating, updating, deleting, switching
 * active status, and finding the subscriptions that use a given entity. Entities and API models
 * are converted both ways with AutoMapper. Create and update first validate the model: both entity
 * IDs must parse as numbers and point to existing rows of the type that the message name and
 * handler type select. Every write runs inside a transaction callback that commits and then, in
 * the same callback, calls the event bus to refresh its internal subscriptions.
 */
using AutoMapper;

using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

using GalmeRo.Common.Common;
using GalmeRo.Common.Extensions;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.EventHandling.Abstractions.Enums;
using GalmeRo.EventHandling.Abstractions.Models;
using GalmeRo.EventHandling.Abstractions.Services;
using GalmeRo.EventHandling.Core.Data.Models;
using GalmeRo.Workflows.Core.Data.Models;

namespace GalmeRo.EventHandling.Services;

public sealed class EventSubscriptionService(
	IMasterDatabaseFactory databaseFactory,
	IMapper mapper,
	ILogger<EventSubscriptionService> logger,
	IEventBus eventBus)
	: IEventSubscriptionService
{
	private readonly IMasterDatabaseFactory _databaseFactory = databaseFactory;
	private readonly IMapper _mapper = mapper;
	private readonly ILogger<EventSubscriptionService> _logger = logger;
	private readonly IEventBus _eventBus = eventBus;

	public async Task<EventSubscriptionModelEdit> GetByIdAsync(long id, 
		CancellationToken cancellationToken = default)
	{
		var es = await _databaseFactory.GetByIdOrThrowAsync<EventSubscription>(id, cancellationToken: cancellationToken);
		return _mapper.Map<EventSubscriptionModelEdit>(es);
	}

	public async Task<EventSubscriptionModelEdit> CreateAsync(EventSubscriptionModelNew subscription, 
		CancellationToken cancellationToken = default)
	{
		await ValidateSelectedEntitiesOrThrowAsync(subscription, cancellationToken);
		
		// The instance inserted here is the one mapped back at the end, so any value set on it
		// during insert or commit appears in the returned model.
		var newEventSubscription = _mapper.Map<EventSubscription>(subscription);
		
		await _databaseFactory.RunInTransactionAsync(async db =>
		{
			db.Insert(newEventSubscription);
			await db.CommitAsync(cancellationToken);
			await _eventBus.RefreshInternalSubscriptionsAsync();
		});
		
		return _mapper.Map<EventSubscriptionModelEdit>(newEventSubscription);
	}

	public async Task<EventSubscriptionModelEdit> UpdateAsync(EventSubscriptionModelEdit subscription, 
		CancellationToken cancellationToken = default)
	{
		await ValidateSelectedEntitiesOrThrowAsync(subscription, cancellationToken);

		// Assigned inside the transaction callback and read after it finishes, so the result
		// reflects the row as stored.
		EventSubscription? existingEventSubscription = null;
		// Used only as a source of field values; the update is applied to the tracked row loaded
		// inside the transaction.
		var updatedEventSubscription = _mapper.Map<EventSubscription>(subscription);

		await _databaseFactory.RunInTransactionAsync(async db =>
			{
				// Thirteen properties are copied one by one; Id and any property not listed keep
				// their stored values.
				existingEventSubscription = await db.GetByIdOrThrowAsync<EventSubscription>(subscription.Id, cancellationToken: cancellationToken);
				
				existingEventSubscription.Name = updatedEventSubscription.Name;
				existingEventSubscription.Description = updatedEventSubscription.Description;
				existingEventSubscription.CustomEventTypeId = updatedEventSubscription.CustomEventTypeId;
				existingEventSubscription.InternalEventMessageName = updatedEventSubscription.InternalEventMessageName;
				existingEventSubscription.ObservableEntityId = updatedEventSubscription.ObservableEntityId;
				existingEventSubscription.ObservableEntityStatus = updatedEventSubscription.ObservableEntityStatus;
				existingEventSubscription.EventFilter = updatedEventSubscription.EventFilter;
				existingEventSubscription.HandlerType = updatedEventSubscription.HandlerType;
				existingEventSubscription.ActionEntityId = updatedEventSubscription.ActionEntityId;
				existingEventSubscription.HandlerConfiguration = updatedEventSubscription.HandlerConfiguration;
				existingEventSubscription.Priority = updatedEventSubscription.Priority;
				existingEventSubscription.IsActive = updatedEventSubscription.IsActive;
				existingEventSubscription.AccessGroupId = updatedEventSubscription.AccessGroupId;

				db.Update(existingEventSubscription);
				await db.CommitAsync(cancellationToken);
				await _eventBus.RefreshInternalSubscriptionsAsync();
			});
		
		return _mapper.Map<EventSubscriptionModelEdit>(existingEventSubscription);
	}

	public async Task DeleteAsync(long id, CancellationToken cancellationToken = default)
	{
		await _databaseFactory.RunInTransactionAsync(async db =>
			{
				// Handler log rows referencing the subscription are removed in the same
				// transaction before the subscription itself, so both deletes commit together.
				var items = await db.FindAll<EventHandlerLog>(x => x.EventSubscriptionId == id).ToListAsync();
				db.RemoveRange(items);
				
				var entity = await db.GetByIdOrThrowAsync<EventSubscription>(id, cancellationToken: cancellationToken);
				db.Remove(entity);
				await db.CommitAsync(cancellationToken);
				await _eventBus.RefreshInternalSubscriptionsAsync();
			});

	}

	public async Task<EventSubscriptionModelEdit> SetStatusAsync(long id, bool isActive, 
		CancellationToken cancellationToken = default)
	{
		EventSubscription? subscription = null;
		
		// Status changes also refresh the bus, so activating or deactivating a subscription takes
		// effect the same way an edit does.
		await _databaseFactory.RunInTransactionAsync(async db =>
			{
				subscription = await db.GetByIdOrThrowAsync<EventSubscription>(id, cancellationToken: cancellationToken);
				
				if (isActive)
				{
					subscription.SetActive();
				}
				else
				{
					subscription.SetInactive();
				}
				
				db.Update(subscription);
				await db.CommitAsync(cancellationToken);
				await _eventBus.RefreshInternalSubscriptionsAsync();

				// Logged only after commit and refresh have both completed inside the callback.
				_logger.LogInformation("Event subscription {Id} status toggled to {IsActive}", id, isActive);
			});
		
		return _mapper.Map<EventSubscriptionModelEdit>(subscription);
	}

	public async Task<Dictionary<long, string>> ListSubscriptionsByUsedEntityIdAsync(long entityId, string eventMessageTypeName, EventHandlerTypes? handlerType)
	{
		// Both entity ID columns hold strings, so the number is compared as its decimal text: 42
		// becomes "42" and would not match a stored "042".
		var entityIdStr = entityId.ToString();
		return (await _databaseFactory.QueryAsync<EventSubscription, List<EventSubscription>>(async items =>
			{
				// A subscription matches if it observes the entity for the given message or acts
				// on it with the given handler type; a null handler type matches no acting row.
				return await items.Where(x => (x.ObservableEntityId == entityIdStr && 
				                               x.InternalEventMessageName == eventMessageTypeName) ||
				                              (x.ActionEntityId == entityIdStr &&
				                               x.HandlerType == handlerType)
				).ToListAsync();
			}, 
				customUser: SystemMasterUser.Create()))
			.AsEnumerable()
			.ToDictionary(
				x => x.Id,
				x => x.Name
			);
	}
	
	private async Task ValidateSelectedEntitiesOrThrowAsync(EventSubscriptionModel model, CancellationToken cancellationToken)
	{
		// TryParse fails on null, empty or non-numeric text, which turns into the
		// ArgumentException thrown below.
		var hasObservableEntity = long.TryParse(model.ObservableEntityId, out var observableEntityId);
		var hasActionEntity = long.TryParse(model.ActionEntityId, out var actionEntityId);
		
		if (!hasObservableEntity)
			throw new ArgumentException("ObservableEntityId");
		
		if (!hasActionEntity)
			throw new ArgumentException("ActionEntityId");
		
		var isFound = false;
		// The message name selects which table must hold the observable entity; any other name,
		// including null, leaves isFound false and fails as an observable entity that could not be
		// found.
		switch (model.InternalEventMessageName)
		{
			case "WorkStateChangedMessage":
				isFound = await _databaseFactory.HasAnyAsync<WorkDefinition>(x => x.Id == observableEntityId, cancellationToken: cancellationToken);
				break;
			case "WorkflowStateChangedMessage":
				isFound = await _databaseFactory.HasAnyAsync<WorkflowSchema>(x => x.Id == observableEntityId, cancellationToken: cancellationToken);
				break;
			case "DataQueueStateChangedMessage":
				isFound = await _databaseFactory.HasAnyAsync<DataQueue>(x => x.Id == observableEntityId, cancellationToken: cancellationToken);
				break;
		}
		
		if (!isFound)
			throw new ArgumentException($"Could not find observable entity by ID {observableEntityId}");

		// The handler type selects the table for the action entity. For example, StartWorkflow
		// with ActionEntityId "7" needs WorkflowSchema row 7. Any other handler type always fails
		// validation.
		switch (model.HandlerType)
		{
			case EventHandlerTypes.StartWorkflow:
				isFound = await _databaseFactory.HasAnyAsync<WorkflowSchema>(x => x.Id == actionEntityId, cancellationToken: cancellationToken);
				break;
			case EventHandlerTypes.StartWorkItem:
				isFound = await _databaseFactory.HasAnyAsync<WorkDefinition>(x => x.Id == actionEntityId, cancellationToken: cancellationToken);
				break;
			default:
				isFound = false;
				break;
		}
		
		
		if (!isFound)
			throw new ArgumentException($"Could not find action entity by ID {actionEntityId}");
	}
}
