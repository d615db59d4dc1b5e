/*
 * Hands out in-process locks keyed by name, each backed by a semaphore with one slot shared per
 * name.
 */
using GalmeRo.Infrastructure.MasterLockLib.Interfaces;
using GalmeRo.Infrastructure.MasterLockLib.InMemory.SemaphoreSlim;

namespace GalmeRo.Infrastructure.MasterLockLib.InMemory
{
    public class InMemoryLockProvider : IMasterLockProvider
    {
        public IMasterLock CreateLock(string name)
        {
            return new SemaphoreSlimLock(name);
        }
    }
}
