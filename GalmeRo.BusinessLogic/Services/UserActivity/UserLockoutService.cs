/*
 * Runs one inactivity sweep over all users. It checks every user the lockout manager reports as
 * not lockout-enabled, skipping the user named "admin" in any letter case. For each one, it asks
 * the activity service whether the user is inactive. Each inactive user is passed to
 * SetLockoutEnabledAsync with false, recorded in the audit log and admin history, and sent a
 * notification in their preferred language. The sweep ends with SaveUsers, which also persists
 * stamps the activity service created for users seen for the first time.
 */
using GalmeRo.BusinessLogic.Abstractions.Auth;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.UserAuth;
using GalmeRo.Common.Services.Abstractions;
using Microsoft.Extensions.Logging;

namespace GalmeRo.BusinessLogic.Services.UserActivity;

public class UserLockoutService : IUserLockoutService
{
    private readonly IUserReadService _userReadService;
    private readonly IUserWriteService _userWriteService;
    private readonly IClaimService _claimService;
    private readonly IUserActivityService _userActivityService;
    private readonly IUserNotificationService _userNotificationService;
    private readonly IAdminHistoryListService _adminHistoryService;
    private readonly IAuditService _auditService;
    private readonly ILogger<UserLockoutService> _logger;
    private readonly ILockOutManager _lockOutManager;

    public UserLockoutService(
        IUserReadService userReadService,
        IUserWriteService userWriteService,
        IClaimService claimService,
        IUserActivityService userActivityService,
        IUserNotificationService userNotificationService,
        IAdminHistoryListService adminHistoryService,
        IAuditService auditService,
        ILogger<UserLockoutService> logger,
        Microsoft.AspNetCore.Http.IHttpContextAccessor httpContextAccessor,
        ILockOutManager lockOutManager)
    {
        _userReadService = userReadService;
        _userWriteService = userWriteService;
        _claimService = claimService;
        _userActivityService = userActivityService;
        _userNotificationService = userNotificationService;
        _adminHistoryService = adminHistoryService;
        _auditService = auditService;
        _logger = logger;
        _lockOutManager = lockOutManager;
    }

    public async Task LockUsersAsync()
    {
        // The list is built in full before the loop, so changes made during the sweep do not alter
        // which users are visited.
        var allUsers = (await _userReadService.GetAllAsync())
            .Where(x => !_lockOutManager.IsLockoutEnabled(x) && x.UserName?.ToLower() != "admin")
            .ToList();

        foreach (var user in allUsers)
        {
            // For a user with no activity record, this call stamps them now and returns false.
            // Such users are left alone until their inactivity period passes.
            if (await _userActivityService.IsUserInactiveAsync(user.Id))
            {
                await _lockOutManager.SetLockoutEnabledAsync(user.Id, false);

                await _auditService.AddAuditRecord(user.UserName, Common.Models.Enums.LoggableAction.UpdateUserStatus,
                    "Admin", user.Id, "User has been blocked", user.UserName, "");

                await _adminHistoryService.AddHistory(user, "User blocked for inactivity", false);

                // Errors from claim lookup or the notification are logged and swallowed, so the
                // sweep goes on to the next user. The audit and history records above are already
                // written by then.
                try
                {
                    var userClaims = await _claimService.GetClaimsAsync(user.Id);
                    var userLangClaim = userClaims.FirstOrDefault(c => c.Type == "PreferredLanguage");
                    // A missing language claim is stored as "ru", so later notifications find it,
                    // and the same value is used for this one.
                    if (userLangClaim == null)
                    {
                        await _claimService.AddClaimAsync(user.Id,
                            new System.Security.Claims.Claim("PreferredLanguage", "ru"));
                        userLangClaim = new System.Security.Claims.Claim("PreferredLanguage", "ru");
                    }
                    var userPrefLang = userLangClaim?.Value ?? "ru";

                    await _userNotificationService.SendUserLockNotificationAsync(user.UserName, user.Email, userPrefLang, CancellationToken.None);
                }
                catch(Exception ex)
                {
                    _logger.LogError(ex, "Check your email settings.");
                }
            }
        }

        // Runs even when no user was blocked, so first-time stamps are still saved.
        await _userActivityService.SaveUsers();
    }
}
