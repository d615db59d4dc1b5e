/*
 * Clears a user's lockout end once the lockout manager reports that their temporary lockout has
 * expired, and records the unlock in admin history.
 */
using GalmeRo.BusinessLogic.Abstractions.Auth;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Services.Abstractions;

namespace GalmeRo.BusinessLogic.Services.UserActivity;

public class UserUnblockService : IUserUnblockService
{
    private readonly IUserReadService _userReadService;
    private readonly IAdminHistoryListService _adminHistoryService;
    private readonly ILockOutManager _lockOutManager;

    public UserUnblockService(IUserReadService userReadService, IAdminHistoryListService adminHistoryService, ILockOutManager lockOutManager)
    {
        _userReadService = userReadService;
        _adminHistoryService = adminHistoryService;
        _lockOutManager = lockOutManager;
    }

    public async Task UnlockUser(string userId)
    {
        var user = await _userReadService.FindByIdAsync(userId);
        // An unknown id or an unexpired lockout leaves everything unchanged and reports no error
        // to the caller.
        if (user is not null && _lockOutManager.IsTemporaryLockoutExpired(user))
        {
            await _lockOutManager.SetLockoutEndAsync(user.Id, null);
            // The history entry is written only after the lockout end has been cleared.
            await _adminHistoryService.AddHistory(user, $"User account \"{user.UserName}\" unlocked.", true);
        }
    }
}
