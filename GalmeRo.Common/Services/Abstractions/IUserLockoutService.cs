/*
 * Locks users asynchronously; takes no arguments.
 */
using System.Threading.Tasks;

namespace GalmeRo.Common.Services.Abstractions;

public interface IUserLockoutService
{
    Task LockUsersAsync();
}
