using GalmeRo.Common.Exceptions;
using NuGet.Versioning;

namespace GalmeRo.BusinessLogic.Exceptions.Project;

/// <summary>
/// Raised when an uploaded version is not higher than the highest stored version.
/// </summary>
public class VersionMustBeHigherException : BusinessLogicException
{
    public VersionMustBeHigherException(NuGetVersion newVersion)
        : base($"Version {newVersion} must be higher than the latest version")
    {
    }
}
