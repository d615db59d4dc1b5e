using System;
using System.Threading;
using System.Threading.Tasks;
using GalmeRo.Infrastructure.MasterLockLib.Interfaces;

namespace GalmeRo.Infrastructure.MasterLockLib.InMemory
{
    /// <summary>
    /// Holds a named OS semaphore with one slot; the wait in the constructor means a handle exists
    /// only while the slot is taken.
    /// </summary>
    public sealed class MasterInMemoryLockHandle : IMasterLockHandle
    {
        private readonly Semaphore _semaphore;

        public MasterInMemoryLockHandle(string name)
        {
            // Opening the same name again joins the existing semaphore, so the counts given here
            // only matter for whoever creates it first.
            _semaphore = new Semaphore(1, 1, name);
            // Blocks with no timeout until the single slot is free.
            _semaphore.WaitOne();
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
