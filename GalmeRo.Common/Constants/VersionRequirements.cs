using NuGet.Versioning;

namespace GalmeRo.Common.Constants;

/// <summary>
/// Minimum agent versions for each feature. An agent older than a threshold should not be offered
/// that feature.
/// </summary>
public static class VersionRequirements
{
    /// <summary>
    /// This one is a string, unlike the others, so callers must parse it before comparing versions.
    /// </summary>
    public const string AGENT_AUTO_PING_MIN_VERSION = "1.0.1";
    
    public static readonly NuGetVersion RunRobotWithoutProjectBinary = new NuGetVersion(1, 6, 0, 0);
    
    public static readonly NuGetVersion TarGZip = new NuGetVersion(1, 5, 0, 0);
    
    public static readonly NuGetVersion Diagnostic = new NuGetVersion(2, 24, 3, 0);
    
    public static readonly NuGetVersion Dependencies = new NuGetVersion(1, 6, 0, 0);
    
    public static readonly NuGetVersion ConnectionStatus = new NuGetVersion(1, 6, 0, 0);
}
