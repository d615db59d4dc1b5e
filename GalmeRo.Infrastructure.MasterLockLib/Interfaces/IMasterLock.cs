/*
 * Lock returns a handle that holds the lock until disposed.
 */
namespace GalmeRo.Infrastructure.MasterLockLib.Interfaces
{
    public interface IMasterLock
    {
        IMasterLockHandle Lock();
    }
}
