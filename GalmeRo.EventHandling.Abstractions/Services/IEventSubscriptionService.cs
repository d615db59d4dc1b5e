using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using GalmeRo.Common.Models;
using GalmeRo.EventHandling.Abstractions.Enums;
using GalmeRo.EventHandling.Abstractions.Models;

namespace GalmeRo.EventHandling.Abstractions.Services;


/// <summary>
/// Manages subscriptions: creation takes the "new" model and returns the edit model, whose id then
/// feeds GetByIdAsync, DeleteAsync and SetStatusAsync.
/// </summary>
public interface IEventSubscriptionService
{
    Task<EventSubscriptionModelEdit?> GetByIdAsync(long id, CancellationToken cancellationToken = default);

    Task<EventSubscriptionModelEdit> CreateAsync(EventSubscriptionModelNew subscription, CancellationToken cancellationToken = default);

    Task<EventSubscriptionModelEdit> UpdateAsync(EventSubscriptionModelEdit subscription, CancellationToken cancellationToken = default);

    Task DeleteAsync(long id, CancellationToken cancellationToken = default);

    /// <summary>
    /// Toggles activity by id and returns the updated edit model.
    /// </summary>
    Task<EventSubscriptionModelEdit> SetStatusAsync(long id, bool isActive, CancellationToken cancellationToken = default);

    /// <summary>
    /// Lists subscriptions that use an entity, per message type name; handlerType is nullable and
    /// may be omitted, and the result maps long keys to strings.
    /// </summary>
    Task<Dictionary<long, string>> ListSubscriptionsByUsedEntityIdAsync(long entityId, string eventMessageTypeName, EventHandlerTypes? handlerType);
}
