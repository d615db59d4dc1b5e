/*
 * Checks a version string against an optional NuGet minimum version.
 */
using NuGet.Versioning;

namespace GalmeRo.Common.Extensions;

public static class VersionExtensions
{
    public static bool CheckVersion(this NuGetVersion? minVersion, string currentVersion)
    {
        if (minVersion is null)
        {
            return true;
        }
        // An unparseable currentVersion fails. For example, a minimum of 1.2.0 passes "1.2.0" and
        // "1.3.0" but not "1.1.9".
        var canParse = NuGetVersion.TryParse(currentVersion, out var semVer);
        return canParse && (semVer >= minVersion);
    }
}
