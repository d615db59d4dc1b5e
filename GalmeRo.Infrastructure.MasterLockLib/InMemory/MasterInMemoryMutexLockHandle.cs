/*
 * Acquires a named mutex on construction and releases it on either dispose path. Handles with the
 * same name share one mutex, and a thread that already owns it enters again without blocking.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using GalmeRo.Infrastructure.MasterLockLib.Interfaces;

namespace GalmeRo.Infrastructure.MasterLockLib.InMemory
{
    public class MasterInMemoryMutexLockHandle : IMasterLockHandle
    {
        private readonly Mutex _mutex;

        public MasterInMemoryMutexLockHandle(string name)
        {
            _mutex = new Mutex(initiallyOwned: false, name);
            _mutex.WaitOne();
        }

        public ValueTask DisposeAsync()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
            return ValueTask.CompletedTask;
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // ReleaseMutex throws unless the calling thread owns the mutex, so dispose on the
            // thread that created the handle.
            _mutex.ReleaseMutex();
        }
    }
}
