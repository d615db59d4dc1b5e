using GalmeRo.Infrastructure.MasterLockLib.Interfaces;

namespace GalmeRo.Infrastructure.MasterLockLib.InMemory
{
    /// <summary>
    /// Lock backed by a semaphore shared by name; the name is kept and a new handle is made on every
    /// Lock call.
    /// </summary>
    public class MasterInMemoryLock : IMasterLock
    {
        private readonly string _name;

        public MasterInMemoryLock(string name)
        {
            _name = name;
        }

        public IMasterLockHandle Lock()
        {
            return new MasterInMemoryLockHandle(_name);
        }
    }
}
