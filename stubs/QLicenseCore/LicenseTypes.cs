// Stand-in for EVVIVIO.Utilities.QLicenseCore (the maker's licence library, not available here).
// Licence kinds as listed in 004 Models/Enums/LicenseTypes.cs; the zero value as callers spell it.

namespace EVVIVIO.Utilities.QLicenseCore;

public enum LicenseTypes
{
    Undefined,
    Production,
    Dev,
    Trial,
    NFR
}
