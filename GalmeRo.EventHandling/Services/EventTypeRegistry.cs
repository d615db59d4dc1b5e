/*
 * Holds in-memory lookups of event types in concurrent dictionaries: internal types by name, and
 * custom types both by ID and by name. Registration validates its inputs and ignores a key that is
 * already present. Unregistering by ID also drops the matching by-name entry. The name-based
 * IsRegistered looks at internal and custom names together.
 */
using System.Collections.Concurrent;

using GalmeRo.EventHandling.Abstractions.Enums;

namespace GalmeRo.EventHandling.Services;

public sealed class EventTypeRegistry : IEventTypeRegistry
{
	private readonly ConcurrentDictionary<string, Type> _internalEventTypes = new();
	private readonly ConcurrentDictionary<long, CustomEventTypeInfo> _customEventTypesById = new();
	/// <summary>
	/// Second index over the same CustomEventTypeInfo objects, kept in step by register and
	/// unregister.
	/// </summary>
	private readonly ConcurrentDictionary<string, CustomEventTypeInfo> _customEventTypesByName = new();
	
	public void RegisterInternalEventType(string eventTypeName, Type eventType)
	{
		if (string.IsNullOrWhiteSpace(eventTypeName))
			throw new ArgumentException("Event type name cannot be null or empty", nameof(eventTypeName));
		
		if (eventType == null)
			throw new ArgumentNullException(nameof(eventType));
		
		_internalEventTypes.TryAdd(eventTypeName, eventType);
	}
	
	public void RegisterCustomEventType(long customEventTypeId, string name, string dataSchema)
	{
		if (customEventTypeId <= 0)
			throw new ArgumentException("Custom event type ID must be greater than 0", nameof(customEventTypeId));
		
		if (string.IsNullOrWhiteSpace(name))
			throw new ArgumentException("Name cannot be null or empty", nameof(name));
		
		if (string.IsNullOrWhiteSpace(dataSchema))
			throw new ArgumentException("Data schema cannot be null or empty", nameof(dataSchema));
		
		// The name fills two constructor arguments, and the category is always Custom.
		var customEventType = new CustomEventTypeInfo(
			customEventTypeId,
			name,
			name,
			dataSchema,
			EventCategory.Custom);
		
		// TryAdd leaves an existing entry in place without throwing, so registering an existing ID
		// or name again keeps the first one.
		_customEventTypesById.TryAdd(customEventTypeId, customEventType);
		_customEventTypesByName.TryAdd(name, customEventType);
	}
	
	public void UnregisterCustomEventType(long customEventTypeId)
	{
		if (_customEventTypesById.TryRemove(customEventTypeId, out var customEventType))
		{
			// The name comes from the stored entry, so the by-name key removed is the one that was
			// registered.
			_customEventTypesByName.TryRemove(customEventType.Name, out _);
		}
	}
	
	public bool IsRegistered(string eventMessageName)
	{
		if (string.IsNullOrWhiteSpace(eventMessageName))
			return false;
		
		return _internalEventTypes.ContainsKey(eventMessageName) || 
		       _customEventTypesByName.ContainsKey(eventMessageName);
	}
	
	/// <summary>
	/// Zero and negative IDs return false at once, matching the rule that registration rejects
	/// them.
	/// </summary>
	public bool IsRegistered(long customEventTypeId)
	{
		if (customEventTypeId <= 0)
			return false;
		
		return _customEventTypesById.ContainsKey(customEventTypeId);
	}
	
	public CustomEventTypeInfo? GetCustomEventType(long id)
	{
		// No range check here: an unknown or non-positive ID simply yields null.
		return _customEventTypesById.TryGetValue(id, out var eventType) ? eventType : null;
	}
	
	public CustomEventTypeInfo? GetCustomEventType(string name)
	{
		if (string.IsNullOrWhiteSpace(name))
			return null;
		
		return _customEventTypesByName.TryGetValue(name, out var eventType) ? eventType : null;
	}
	
	public IEnumerable<CustomEventTypeInfo> GetAllCustomEventTypes()
	{
		return _customEventTypesById.Values;
	}
}
