/*
 * Wraps IMemoryCache with a typed cache. Each entry is stored as a tuple of its factory, the value
 * it produced and its lifetime, so the entry can rebuild itself. GetCacheOrAddNewAsync and
 * AddOrUpdateAsync run the factory and store a non-null result. With a lifetime and repeat
 * enabled, GetCacheOptions adds an eviction callback that reruns the factory on expiry and stores
 * the entry again.
 */
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Primitives;
using System;
using System.Threading;
using System.Threading.Tasks;

using GalmeRo.BusinessLogic.Abstractions.Cache;

namespace GalmeRo.BusinessLogic.Cache
{
    public class MemoryCacheService<T> : IMemoryCacheService<T>
    {
        private readonly IMemoryCache _memoryCache;

        public MemoryCacheService(IMemoryCache memoryCache)
        {
            _memoryCache = memoryCache;
        }

        public async Task<T> GetCacheOrAddNewAsync(string key,
            Func<Task<T>> func,
            TimeSpan? lifeTime = null,
            bool repeat = true)
        {
            // A stored entry whose Data is null counts as a miss, and the factory runs again.
            if (_memoryCache.TryGetValue(key, out (Func<Task<T>> Function, T? Data, TimeSpan? LifeTime) obj))
            {
                if (obj.Data != null)
                {
                    return obj.Data;
                }
            }

            // Not locked, so concurrent misses on the same key may each run the factory, and the
            // last Set wins.
            try
            {
                var options = GetCacheOptions(lifeTime, repeat);
                var result = await func.Invoke();

                if (result == null)
                {
                    // A null result is returned without being stored, so the next call runs the
                    // factory again.
                    return default;
                }

                var cacheData = (func, result, lifeTime);

                _memoryCache.Set(key, cacheData, options);

                return result;
            }
            catch
            {
                // Any exception from the factory is swallowed and reported as default, and nothing
                // is stored.
                return default;
            }
        }

        public T? Get(string key)
        {
            if (_memoryCache.TryGetValue(key, out (Func<Task<T>> Function, T? Data, TimeSpan? LifeTime) obj))
            {
                if (obj.Data != null)
                {
                    return obj.Data;
                }
            }

            return default;
        }

        public bool Exists(string key)
        {
            // True for any value under the key, even one whose Data is null, which Get reports as
            // default.
            return _memoryCache.TryGetValue(key, out _);
        }

        public async Task<T?> AddOrUpdateAsync(string key, Func<Task<T>> func, TimeSpan? lifeTime = null, bool repeat = true)
        {
            // N√§r man uppdaterar en cache, beh√∂ver inte sparad cache s√∂kas upp.
            // Scon√• nyskapningen l√§ggas till efter att ha skapats.

            var result = await func.Invoke();

            // A null result leaves any existing entry untouched. Unlike GetCacheOrAddNewAsync,
            // factory exceptions propagate to the caller.
            if (result == null)
            {
                return default;
            }

            var options = GetCacheOptions(lifeTime, repeat);
            var cacheData = (func, result, lifeTime);

            _memoryCache.Set(key, cacheData, options);

            return result;
        }

        public void Remove(string key)
        {
            _memoryCache.Remove(key);
        }

        private MemoryCacheEntryOptions GetCacheOptions(TimeSpan? lifeTime = null, bool repeat = true)
        {
            var options = new MemoryCacheEntryOptions().SetPriority(CacheItemPriority.Normal);

            if (lifeTime != null)
            {
                // The source cancels itself once lifeTime has elapsed, and the change token built
                // from it makes the cache evict the entry then, not only on the next access.
                var cancellationTokenSource = new CancellationTokenSource(lifeTime.Value);
                options.SetAbsoluteExpiration(lifeTime.Value);

                if (repeat)
                {
                    options.AddExpirationToken(new CancellationChangeToken(cancellationTokenSource.Token));
                    // The lifetime is passed as state, but the callback reads the lifetime from
                    // the stored tuple instead.
                    options.RegisterPostEvictionCallback(EvictionCallback!, state: lifeTime);
                }
            }

            return options;
        }

        private void EvictionCallback(object key, object value, EvictionReason reason, object state)
        {
            // Replacement by Set and explicit Remove do not trigger a refresh. Expiry, token and
            // capacity evictions do.
            if (reason == EvictionReason.Replaced)
            {
                return;
            }

            if (reason == EvictionReason.Removed)
            {
                return;
            }

            var (function, data, lifeTime) = ((Func<Task<T>>, T?, TimeSpan?))value;

            MemoryCacheEntryOptions? options = GetCacheOptions(lifeTime, true);

            T? result;

            try
            {
                // Runs the factory synchronously on the eviction thread.
                result = function().ConfigureAwait(false).GetAwaiter().GetResult();
            }
            catch
            {
                result = data;
                // If the factory throws, the old value is kept and retried after 15 seconds. With
                // a 5-minute lifetime, a failure keeps the stale data for 15 s, and a later
                // success stores it for 5 minutes again, because the tuple still carries the
                // original lifetime.
                options = GetCacheOptions(TimeSpan.FromSeconds(15), true);
            }

            var newCacheData = (function, result, lifeTime);

            _memoryCache.Set((string)key, newCacheData, options);
        }
    }
}
