/*
 * Hands out locks backed by a named system mutex, with a new lock object for each CreateLock call.
 */
using GalmeRo.Infrastructure.MasterLockLib.Interfaces;

namespace GalmeRo.Infrastructure.MasterLockLib.InMemory
{
    public class InMemoryMutexLockProvider : IMasterLockProvider
    {
        public IMasterLock CreateLock(string name)
        {
            return new MasterInMemoryMutexLock(name);
        }
    }
}
