namespace GalmeRo.Infrastructure.MasterLockLib.Interfaces
{
    /// <summary>
    /// A held lock; disposing it releases the lock.
    /// </summary>
    public interface IMasterLockHandle : IDisposable, IAsyncDisposable
    {
    }
}
