using GalmeRo.Infrastructure.MasterLockLib.Interfaces;

namespace GalmeRo.Infrastructure.MasterLockLib.InMemory.SemaphoreSlim
{
    /// <summary>
    /// Hands out in-process locks that serialize callers by name through SemaphoreSlimLockHandler's
    /// shared semaphores.
    /// </summary>
    public sealed class SemaphoreSlimLockProvider : IMasterLockProvider
    {
        public IMasterLock CreateLock(string name)
        {
            return new SemaphoreSlimLock(name);
        }
    }
}
