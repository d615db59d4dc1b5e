/*
 * Serializes callers in this process by name. A static dictionary maps each name to a semaphore
 * with one slot, the constructor waits for that slot, and disposing the handle releases it.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using GalmeRo.Infrastructure.MasterLockLib.Interfaces;

namespace GalmeRo.Infrastructure.MasterLockLib.InMemory.SemaphoreSlim
{
    public sealed class SemaphoreSlimLockHandler : IMasterLockHandle
    {
        private static readonly ConcurrentDictionary<string, System.Threading.SemaphoreSlim> _storage = new ();
        private readonly string _name;

        public SemaphoreSlimLockHandler(string name)
        {
            _name = name;
            Initialize(_name).Wait();
        }

        private System.Threading.SemaphoreSlim Initialize(string name)
        {
            // GetOrAdd returns the stored semaphore when the name already exists, so later callers
            // wait on the first caller's instance.
            return _storage.GetOrAdd(name, new System.Threading.SemaphoreSlim(initialCount: 1, maxCount: 1));
        }

        public void Dispose()
        {
            // Release once per handle; with maxCount 1, a second release throws.
            _storage[_name].Release();
            GC.SuppressFinalize(this);
        }

        public ValueTask DisposeAsync()
        {
            _storage[_name].Release();
            return ValueTask.CompletedTask;
        }
    }
}
