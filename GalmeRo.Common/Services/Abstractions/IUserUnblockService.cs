/*
 * Unlocks one user, identified by string id.
 */
using System.Threading.Tasks;

namespace GalmeRo.Common.Services.Abstractions;

public interface IUserUnblockService
{
    Task UnlockUser(string userId);
}
