/*
 * Keeps only the mutex name. Each Lock call opens the named mutex and blocks in the new handle's
 * constructor until it owns the mutex.
 */
using GalmeRo.Infrastructure.MasterLockLib.Interfaces;

namespace GalmeRo.Infrastructure.MasterLockLib.InMemory
{
    public class MasterInMemoryMutexLock : IMasterLock
    {
        private readonly string _name;

        public MasterInMemoryMutexLock(string name)
        {
            _name = name;
        }

        public IMasterLockHandle Lock()
        {
            return new MasterInMemoryMutexLockHandle(_name);
        }
    }
}
