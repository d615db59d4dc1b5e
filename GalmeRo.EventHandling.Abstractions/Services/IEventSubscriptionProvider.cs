/*
 * Yields subscriptions by one of two keys: a custom event type id, or an internal message type
 * name.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using GalmeRo.Common.Models;
using GalmeRo.EventHandling.Abstractions.Models;

namespace GalmeRo.EventHandling.Abstractions.Services;

/// <summary>
/// Service to provide applicable event subscriptions.
/// </summary>
public interface IEventSubscriptionProvider
{
    Task<List<EventSubscriptionModelEdit>> ListCustomSubscriptionsAsync(long customEventTypeId, CancellationToken cancellationToken = default);

    /// <summary>
    /// Lookups by message name share their key with ClearCache below.
    /// </summary>
    Task<List<EventSubscriptionModelEdit>> ListSubscriptionsAsync(string internalEventMessageName, CancellationToken cancellationToken = default);

    /// <summary>
    /// Takes the same message name used by ListSubscriptionsAsync, so clearing is per message type.
    /// </summary>
    void ClearCache(string internalEventMessageName);
}
