/*
 * Keeps only the lock name. Each Lock call returns a handle whose constructor blocks until the
 * name's semaphore slot is free.
 */
using GalmeRo.Infrastructure.MasterLockLib.Interfaces;

namespace GalmeRo.Infrastructure.MasterLockLib.InMemory.SemaphoreSlim
{
    public sealed class SemaphoreSlimLock : IMasterLock
    {
        private readonly string _name;

        public SemaphoreSlimLock(string name)
        {
            _name = name;
        }

        public IMasterLockHandle Lock()
        {
            return new SemaphoreSlimLockHandler(_name);
        }
    }
}
