using NuGet.Versioning;

namespace GalmeRo.NuGetServer.Core.Services.Indexing;

/// <summary>
/// Removes packages from the NuGet feed's index.
/// </summary>
public interface IPackageDeletionService
{
    /// <summary>
    /// Deletes one version of the package; false when the feed has no such version.
    /// </summary>
    Task<bool> DeletePackageAsync(string name, NuGetVersion version, CancellationToken cancellationToken);

    /// <summary>
    /// Deletes every version of the package; false when the feed has none.
    /// </summary>
    Task<bool> DeleteAllPackagesAsync(string name, CancellationToken cancellationToken);
}
