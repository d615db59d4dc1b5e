/*
 * One parameterless asynchronous group synchronization call that yields a bool.
 */
using System.Threading.Tasks;

namespace GalmeRo.BusinessLogic.Abstractions.Services
{
    public interface IActiveDirectoryGroupsSynchronizer
    {
        Task<bool> SynchronizeGroupsAsync();
    }
}
