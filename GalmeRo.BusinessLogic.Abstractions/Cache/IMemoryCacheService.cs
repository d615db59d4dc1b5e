/*
 * Generic string-keyed cache contract. GetCacheOrAddNewAsync and AddOrUpdateAsync take an async
 * value factory, an optional lifetime and a repeat flag. Get, Exists and Remove act on stored
 * entries directly.
 */
using System;
using System.Threading.Tasks;

namespace GalmeRo.BusinessLogic.Abstractions.Cache;

public interface IMemoryCacheService<T>
{
    /// <summary>
    /// Получить значение в кеше
    /// </summary>
    Task<T> GetCacheOrAddNewAsync(
        string key,
        Func<Task<T>> func,
        TimeSpan? lifeTime = default,
        bool repeat = true);

    T? Get(string key);
    bool Exists(string key);

    Task<T> AddOrUpdateAsync(
        string key,
        Func<Task<T>> func,
        TimeSpan? lifeTime = default,
        bool repeat = true);

    void Remove(string key);
}
