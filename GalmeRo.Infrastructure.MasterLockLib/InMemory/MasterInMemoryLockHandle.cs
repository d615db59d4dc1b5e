using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using GalmeRo.Infrastructure.MasterLockLib.Interfaces;

namespace GalmeRo.Infrastructure.MasterLockLib.InMemory
{
    /// <summary>
    /// Holds a semaphore with one slot, shared process-wide by name (named OS semaphores are not
    /// supported on Linux); the wait in the constructor means a handle exists only while the slot
    /// is taken.
    /// </summary>
    public sealed class MasterInMemoryLockHandle : IMasterLockHandle
    {
        private static readonly ConcurrentDictionary<string, System.Threading.SemaphoreSlim> Semaphores = new();

        private readonly System.Threading.SemaphoreSlim _semaphore;

        public MasterInMemoryLockHandle(string name)
        {
            // The same name always gives the same semaphore; the first caller creates it.
            _semaphore = Semaphores.GetOrAdd(name, _ => new System.Threading.SemaphoreSlim(1, 1));
            // Blocks with no timeout until the single slot is free.
            _semaphore.Wait();
        }

        public void Dispose()
        {
            _semaphore.Release();
            GC.SuppressFinalize(this);
        }

        public ValueTask DisposeAsync()
        {
            _semaphore.Release();
            GC.SuppressFinalize(this);
            return ValueTask.CompletedTask;
        }
    }
}
