using Microsoft.EntityFrameworkCore;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Common;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.NuGetServer.Core.Services.Content;
using NuGet.Versioning;

namespace GalmeRo.NuGetServer.Core.Services;

/// <summary>
/// Reads a package file of the NuGet feed from the warehouse. The .nupkg of a package version is
/// the stored file of the dependency version with the package's name (compared lower-cased) and an
/// equal NuGet version.
/// </summary>
public class PackageContentService : IPackageContentService
{
    private readonly IMasterDatabaseFactory _databaseFactory;
    private readonly IStoredEntityService _storedEntityService;

    public PackageContentService(IMasterDatabaseFactory databaseFactory, IStoredEntityService storedEntityService)
    {
        _databaseFactory = databaseFactory;
        _storedEntityService = storedEntityService;
    }

    public async Task<Stream?> GetPackageContentStreamOrNullAsync(string name, string version, CancellationToken cancellationToken)
    {
        // A version string that does not parse matches no package.
        if (!NuGetVersion.TryParse(version, out var nugetVersion))
        {
            return null;
        }

        var normalizedName = name.ToLowerInvariant();

        var versions = await _databaseFactory.QueryAsync<DependencyVersion, List<DependencyVersion>>(query =>
                query.Where(v => v.Dependency.Name.ToLower() == normalizedName).ToListAsync(cancellationToken),
            QueryInclude<DependencyVersion>.Define(v => v.Include(i => i.Dependency).Include(i => i.Setting)),
            SystemMasterUser.Create());

        // Versions are compared as NuGet versions, so "1.0" and "1.0.0" are the same package.
        var packageVersion = versions.FirstOrDefault(v =>
            NuGetVersion.TryParse(v.Version, out var storedVersion) && storedVersion == nugetVersion);

        if (packageVersion?.FileId == null)
        {
            return null;
        }

        // The warehouse providers give Stream.Null for a file they do not have.
        var stream = await _storedEntityService.GetFileAsync(packageVersion);
        return stream == Stream.Null ? null : stream;
    }
}
