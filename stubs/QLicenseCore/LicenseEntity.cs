// Stand-in for EVVIVIO.Utilities.QLicenseCore (the maker's licence library, not available here).
// The licence content the callers read from LicenseInfo.Entity; the stand-in never creates one.

namespace EVVIVIO.Utilities.QLicenseCore;

public abstract class LicenseEntity
{
    public string ID { get; }

    public string UID { get; }

    public DateTime StartDate { get; }

    public DateTime StopDate { get; }

    public LicenseTypes LicenseType { get; }
}

/// <summary>
/// The robot licence kind passed to LicenseHandler.
/// </summary>
public sealed class CompetetiveRobotLicense
{
}
