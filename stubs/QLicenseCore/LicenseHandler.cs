// Stand-in for EVVIVIO.Utilities.QLicenseCore (the maker's licence library, not available here).
// It NEVER accepts a licence: every call returns a refusal (Absent), whatever the licence text,
// key, installation id or date. The licence checks of the callers stay in force.

namespace EVVIVIO.Utilities.QLicenseCore;

public static class LicenseHandler
{
    public static LicenseInfo ParseLicenseFromBASE64String(Type licenseType, string license, byte[] publicKey, string licenseUid) => new()
    {
        Status = LicenseStatus.Absent,
        ValidationMsg = "The licence library is not part of this build; no licence is accepted."
    };
}
