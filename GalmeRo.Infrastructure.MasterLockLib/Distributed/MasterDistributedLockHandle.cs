/*
 * Wraps a Medallion synchronization handle so callers release the distributed lock by disposing
 * it, either synchronously or asynchronously. A null handle makes both disposals only suppress
 * finalization.
 */
using System;
using System.Threading.Tasks;
using Medallion.Threading;
using GalmeRo.Infrastructure.MasterLockLib.Interfaces;

namespace GalmeRo.Infrastructure.MasterLockLib.Distributed
{
    public class MasterDistributedLockHandle : IMasterLockHandle
    {
        private readonly IDistributedSynchronizationHandle _handle;

        public MasterDistributedLockHandle(IDistributedSynchronizationHandle handle)
        {
            _handle = handle;
        }

        public void Dispose()
        {
            _handle?.Dispose();
            GC.SuppressFinalize(this);
        }

        public async ValueTask DisposeAsync()
        {
            if (_handle is not null)
            {
                // Awaiting the handle's async dispose releases the lock without blocking the
                // calling thread.
                await _handle.DisposeAsync();
            }

            GC.SuppressFinalize(this);
        }
    }
}
