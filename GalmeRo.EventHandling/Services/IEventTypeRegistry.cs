using GalmeRo.EventHandling.Events;
using GalmeRo.EventHandling.Events.Internal;
using System.Collections.Concurrent;

namespace GalmeRo.EventHandling.Services;

/// <summary>
///     Central registry for internal and custom event types with thread-safe operations.
/// </summary>
public interface IEventTypeRegistry
{
    /// <summary>
    ///     Register an internal event type.
    /// </summary>
    /// <param name="eventTypeName">Name of the internal event type (e.g., "JobStarted").</param>
    /// <param name="eventType">CLR type of the event.</param>
    void RegisterInternalEventType(string eventTypeName, Type eventType);

    /// <summary>
    ///     Register a custom event type from a CustomEventType database entity.
    /// </summary>
    /// <param name="customEventTypeId">Database ID of the CustomEventType.</param>
    /// <param name="name">Name of the custom event type.</param>
    /// <param name="dataSchema">JSON schema string for validation.</param>
    void RegisterCustomEventType(long customEventTypeId, string name, string dataSchema);

    /// <summary>
    ///     Unregister a custom event type (called when CustomEventType is deleted).
    /// </summary>
    /// <param name="customEventTypeId">Database ID of the CustomEventType to unregister.</param>
    void UnregisterCustomEventType(long customEventTypeId);

    /// <summary>
    ///     Check if an event message name is registered (used during event publishing - fast path).
    /// </summary>
    /// <param name="eventMessageName">Event message name to check.</param>
    /// <returns>True if registered, false otherwise.</returns>
    bool IsRegistered(string eventMessageName);

    /// <summary>
    ///     Check if a custom event type ID is registered.
    /// </summary>
    /// <param name="customEventTypeId">Database ID of the CustomEventType.</param>
    /// <returns>True if registered, false otherwise.</returns>
    bool IsRegistered(long customEventTypeId);

    /// <summary>
    ///     Get custom event type info by ID.
    /// </summary>
    /// <param name="id">Database ID of the CustomEventType.</param>
    /// <returns>Custom event type info or null if not found.</returns>
    CustomEventTypeInfo? GetCustomEventType(long id);

    /// <summary>
    ///     Get custom event type info by EventMessageName.
    /// </summary>
    /// <param name="name">Event message name.</param>
    /// <returns>Custom event type info or null if not found.</returns>
    CustomEventTypeInfo? GetCustomEventType(string name);

    /// <summary>
    ///     Get all registered custom event types.
    /// </summary>
    /// <returns>All registered custom event type infos.</returns>
    IEnumerable<CustomEventTypeInfo> GetAllCustomEventTypes();
}
