/*
 * Adapts a Medallion IDistributedLock to IMasterLock. Each Lock call blocks in Acquire until the
 * lock is held, then wraps the acquired handle, so disposing that handle releases the lock.
 */
using Medallion.Threading;
using GalmeRo.Infrastructure.MasterLockLib.Interfaces;

namespace GalmeRo.Infrastructure.MasterLockLib.Distributed
{
    public class MasterDistributedLock : IMasterLock
    {
        private readonly IDistributedLock _lock;
        private IDistributedSynchronizationHandle _handle;

        public MasterDistributedLock(IDistributedLock @lock)
        {
            _lock = @lock;
        }

        public IMasterLockHandle Lock()
        {
            _handle = _lock.Acquire();
            return new MasterDistributedLockHandle(_handle);
        }
    }
}
