/*
 * CreateLock returns a lock object for the given name.
 */
namespace GalmeRo.Infrastructure.MasterLockLib.Interfaces
{
    public interface IMasterLockProvider
    {
        IMasterLock CreateLock(string name);
    }
}
