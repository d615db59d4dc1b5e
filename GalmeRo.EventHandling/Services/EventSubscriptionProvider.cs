/*
 * Serves the active subscriptions for an event through two separate memory caches, keyed either by
 * a custom event type id or by an internal message name. On a cache miss the list is loaded from
 * the database with the highest Priority first, stored as an EventSubscriptionCache and then read
 * back from the cache. Callers receive a new list copied from the cached one, so changing it does
 * not alter the cache. ClearCache drops only internal-name entries.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using GalmeRo.BusinessLogic.Abstractions.Cache;
using GalmeRo.Common.Infrastructure;
using GalmeRo.EventHandling.Abstractions.Models;
using GalmeRo.EventHandling.Abstractions.Services;
using GalmeRo.EventHandling.Core.Data.Models;

namespace GalmeRo.EventHandling.Services;

/// <summary>
/// Cache entry for event subscriptions (used to avoid per-event database lookups)
/// </summary>
public sealed class EventSubscriptionCache
{
  /// <summary>
  /// Subscriptions for this event type, ordered by priority
  /// </summary>
  public IReadOnlyList<EventSubscriptionModelEdit> Subscriptions { get; set; } = Array.Empty<EventSubscriptionModelEdit>();
}

/// <summary>
/// Implementation of event subscription provider
/// Uses memory cache to avoid querying database for every event
/// </summary>
public sealed class EventSubscriptionProvider : IEventSubscriptionProvider
{
  /// <summary>
  /// Custom-type entries are keyed by the id converted to a string, so the id 42 becomes the key
  /// "42".
  /// </summary>
  private readonly IMemoryCacheService<EventSubscriptionCache> _customSubMemoryCache;
  private readonly IMemoryCacheService<EventSubscriptionCache> _internalSubMemoryCache;
  private readonly IMasterDatabaseFactory _databaseFactory;
  private readonly IMapper _mapper;

  public EventSubscriptionProvider(
    IMemoryCacheService<EventSubscriptionCache> customSubMemoryCache,
    IMemoryCacheService<EventSubscriptionCache> internalSubMemoryCache,
      IMasterDatabaseFactory databaseFactory,
      IMapper mapper)
  {
    _customSubMemoryCache = customSubMemoryCache;
    _internalSubMemoryCache = internalSubMemoryCache;
    _databaseFactory = databaseFactory;
    _mapper = mapper;
  }

  public async Task<List<EventSubscriptionModelEdit>> ListCustomSubscriptionsAsync(
      long customEventTypeId,
      CancellationToken cancellationToken = default)
  {
    // An empty result is stored as well, so an event type with no active subscriptions is not
    // queried again while its entry stays cached.
    if (!_customSubMemoryCache.Exists(customEventTypeId.ToString()))
    {
      var storedSubscriptions = await ListByCustomEventTypeIdAsync(customEventTypeId, cancellationToken);
      await _customSubMemoryCache.AddOrUpdateAsync(customEventTypeId.ToString(), async () => new EventSubscriptionCache
      {
        Subscriptions = storedSubscriptions.ToList()
      });
    }

    // ToList copies the cached list, which keeps the shared entry unchanged when callers sort or
    // add to the result.
    return _customSubMemoryCache.Get(customEventTypeId.ToString()).Subscriptions.ToList();
  }

  public async Task<List<EventSubscriptionModelEdit>> ListSubscriptionsAsync(
      string internalEventMessageName,
      CancellationToken cancellationToken = default)
  {
    if (!_internalSubMemoryCache.Exists(internalEventMessageName))
    {
      var storedSubscriptions = await ListByInternalEventMessageNameAsync(internalEventMessageName, cancellationToken);
      await _internalSubMemoryCache.AddOrUpdateAsync(internalEventMessageName, async () => new EventSubscriptionCache
      {
        Subscriptions = storedSubscriptions.ToList()
      });
    }

    return _internalSubMemoryCache.Get(internalEventMessageName).Subscriptions.ToList();
  }

  /// <summary>
  /// A null or empty name is ignored. This method never touches custom-type entries.
  /// </summary>
  public void ClearCache(string internalEventMessageName)
  {
    if (!string.IsNullOrEmpty(internalEventMessageName))
    {
      _internalSubMemoryCache.Remove(internalEventMessageName);
    }
  }

  private async Task<IReadOnlyCollection<EventSubscriptionModelEdit>> ListByCustomEventTypeIdAsync(
        long customEventTypeId,
        CancellationToken cancellationToken = default)
  {
    // Inactive subscriptions are filtered out at load time, so a later change to IsActive or
    // Priority does not show until the cached entry is removed.
    var rawSubscriptions = await _databaseFactory.QueryAsync<EventSubscription>(
          async query => await query
              .Where(s => s.CustomEventTypeId == customEventTypeId && s.IsActive)
              .OrderByDescending(s => s.Priority)
              .ToListAsync(cancellationToken));

    return _mapper.Map<IReadOnlyCollection<EventSubscriptionModelEdit>>(rawSubscriptions);
  }

  private async Task<IReadOnlyCollection<EventSubscriptionModelEdit>> ListByInternalEventMessageNameAsync(
      string internalEventMessageName,
      CancellationToken cancellationToken = default)
  {
    // This query matches on the message name instead of the custom type id. Both queries order by
    // Priority descending, so the highest priority comes first.
    var rawSubscriptions = await _databaseFactory.QueryAsync<EventSubscription>(
          async query => await query
            .Where(s => s.InternalEventMessageName == internalEventMessageName && s.IsActive)
            .OrderByDescending(s => s.Priority)
            .ToListAsync(cancellationToken));

    return _mapper.Map<IReadOnlyCollection<EventSubscriptionModelEdit>>(rawSubscriptions);
  }
}
