/*
 * Builds an immutable record of the two Active Directory flags from a settings dictionary keyed by
 * SettingType.
 */
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Infrastructure.UserAuth;

internal sealed record ActiveDirectorySettings
{
    public bool ActiveDirectoryEnabled { get; init; }
    public bool RequireFullAdUserName { get; init; }

    public static ActiveDirectorySettings Parse(Dictionary<SettingType, string> adSettings)
    {
        // A missing key or an unparsable value yields false; only text that bool.TryParse reads as
        // true sets a flag.
        bool Bool(SettingType key) =>
            bool.TryParse(adSettings.GetValueOrDefault(key), out var v) && v;

        return new ActiveDirectorySettings
        {
            ActiveDirectoryEnabled = Bool(SettingType.ActiveDirectoryEnabled),
            RequireFullAdUserName = Bool(SettingType.RequireFullAdUserName)
        };
    }
}
