using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GalmeRo.EventHandling.Events;

namespace GalmeRo.EventHandling.Abstractions.Services;

/// <summary>
/// Event bus to handle internal and custom events.
/// </summary>
public interface IEventBus
{
    /// <summary>
    /// Refreshes internal subscriptions after a change in subscription storage.
    /// </summary>
    /// <param name="cancellationToken">A token to observe for cancellation requests, allowing the operation to be cancelled if needed.</param>
    /// <returns>A task that represents the asynchronous operation.</returns>
    Task RefreshInternalSubscriptionsAsync(CancellationToken cancellationToken = default);

    /// <summary>
    /// Publishes a custom event asynchronously.
    /// </summary>
    /// <param name="customEventTypeId">The unique identifier of the custom event type to publish.</param>
    /// <param name="eventData">The payload data associated with the event.</param>
    /// <param name="metadata">Optional metadata dictionary providing additional information about the event.</param>
    /// <param name="cancellationToken">A token to observe for cancellation requests, allowing the operation to be cancelled if needed.</param>
    /// <returns>A task that represents the asynchronous operation.</returns>
    Task PublishCustomEventAsync(long customEventTypeId, string eventData, Dictionary<string, object>? metadata = null, CancellationToken cancellationToken = default);

    /// <summary>
    /// Subscribe to be informed about event occurrences asynchronously.
    /// </summary>
    /// <typeparam name="TEvent">The type of event to subscribe.</typeparam>
    /// <param name="handler">The handler function for the event.</param>
    void Subscribe<TEvent>(Func<TEvent, CancellationToken, Task> handler) where TEvent : IEvent;

    /// <summary>
    /// Unsubscribes from an event asynchronously.
    /// </summary>
    /// <typeparam name="TEvent">The type of event to unsubscribe from</typeparam>
    /// <param name="handler">The handler to unsubscribe</param>
    void Unsubscribe<TEvent>(Func<TEvent, CancellationToken, Task> handler) where TEvent : IEvent;
}
