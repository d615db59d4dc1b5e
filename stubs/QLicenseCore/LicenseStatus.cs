// Stand-in for EVVIVIO.Utilities.QLicenseCore (the maker's licence library, not available here).
// Members as the callers use them, one spelling each; Valid is 1, as stored robot licences are read.

namespace EVVIVIO.Utilities.QLicenseCore;

public enum LicenseStatus
{
    Absent = 0,
    Valid = 1,
    Expired,
    FileError,
    NotActiveLicense,
    NotFoundLicense,
    RequestedLicense
}
