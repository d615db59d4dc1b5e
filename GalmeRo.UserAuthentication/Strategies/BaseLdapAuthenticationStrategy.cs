/*
 * Helpers shared by directory-backed strategies: reading the switch that turns off lock-out
 * protection, and deciding whether a login name is acceptable under the full-user-name setting.
 */
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.UserAuthentication.Strategies;

public abstract class BaseLdapAuthenticationStrategy(
    IActiveDirectorySettingsService activeDirectorySettingsService)
{
    protected readonly IActiveDirectorySettingsService ActiveDirectorySettingsService = activeDirectorySettingsService;

    protected async Task<bool> IsTurnOffAdUserLockoutProtectionAsync()
    {
        var settings = await ActiveDirectorySettingsService.GetSettingsDictAsync();
        settings.TryGetValue(SettingType.TurnOffAdUserLockoutProtection, out var value);
        // A missing entry, a null setting or text that is not a boolean all yield false, so
        // protection stays on unless explicitly turned off.
        return bool.TryParse(value?.Setting?.Value, out var result) && result;
    }

    protected async Task<bool> IsValidUserNameAsync(string login)
    {
        if (login.Contains('\\'))
            return true;

        return !((await ActiveDirectorySettingsService.GetByTypeAsync(SettingType.RequireFullAdUserName)) is { } setting
            && bool.TryParse(setting.Value, out var isFullUserNameRequired)
            && isFullUserNameRequired);
    }
}
