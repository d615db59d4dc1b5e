namespace GalmeRo.BusinessLogic.Abstractions.Services
{
    /// <summary>
    /// An integration interface for dealing with the most commonly encountered Framework-level
    /// functionalities that are impossible to test for or mock.
    /// </summary>
    public interface ISystemService
    {
        /// <summary>
        /// Requests a forceful full GC collect.
        /// </summary>
        /// <remarks>
        /// IMPORTANTLY: This method never forces a synchronous GC collect. This method merely checks the live memory pressure,
        /// and if the pressure is high enough, triggers an asynchronous GC collect (that the CLR may still choose to no-op).
        /// Blocking the Master executable until a GC happens is never desirable, and one can never validly *expect* a GC to have
        /// happened upon return from this method.
        /// </remarks>
        void RequestGCCollect();
    }
}
