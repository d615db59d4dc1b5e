namespace GalmeRo.NuGetServer.Core.Services.Content;

/// <summary>
/// Reads the stored content of the NuGet feed's packages.
/// </summary>
public interface IPackageContentService
{
    /// <summary>
    /// The package file (.nupkg) of the given package version, or null when the feed has no such
    /// package or its file is missing.
    /// </summary>
    Task<Stream?> GetPackageContentStreamOrNullAsync(string name, string version, CancellationToken cancellationToken);
}
