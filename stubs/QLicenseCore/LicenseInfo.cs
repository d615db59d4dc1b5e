// Stand-in for EVVIVIO.Utilities.QLicenseCore (the maker's licence library, not available here).
// The result of a licence validation. Entity is never set: no licence content is ever read.

namespace EVVIVIO.Utilities.QLicenseCore;

public class LicenseInfo
{
    public LicenseEntity? Entity { get; }

    public LicenseStatus Status { get; set; }

    public string ValidationMsg { get; set; }
}
