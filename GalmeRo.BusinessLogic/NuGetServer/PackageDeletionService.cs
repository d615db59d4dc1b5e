using Microsoft.EntityFrameworkCore;
using GalmeRo.Common.Common;
using GalmeRo.Common.Infrastructure;
using GalmeRo.NuGetServer.Core.Entities;
using GalmeRo.NuGetServer.Core.Services.Indexing;
using NuGet.Versioning;

namespace GalmeRo.NuGetServer.Core.Services;

/// <summary>
/// Deletes package rows of the NuGet feed. Packages are matched by the lower-cased name
/// (NormalizedName) and, for one version, by the normalized version string ignoring case; their
/// dependency, package type and target framework rows and the author and tag links go with them.
/// </summary>
public class PackageDeletionService : IPackageDeletionService
{
    private readonly IMasterDatabaseFactory _databaseFactory;

    public PackageDeletionService(IMasterDatabaseFactory databaseFactory)
    {
        _databaseFactory = databaseFactory;
    }

    public async Task<bool> DeletePackageAsync(string name, NuGetVersion version, CancellationToken cancellationToken)
    {
        var normalizedName = name.ToLowerInvariant();
        var normalizedVersion = version.ToNormalizedString().ToLowerInvariant();

        return await DeleteAsync(query => query.Where(p => p.NormalizedName == normalizedName
                                                           && p.NormalizedVersionString.ToLower() == normalizedVersion),
            cancellationToken);
    }

    public async Task<bool> DeleteAllPackagesAsync(string name, CancellationToken cancellationToken)
    {
        var normalizedName = name.ToLowerInvariant();

        return await DeleteAsync(query => query.Where(p => p.NormalizedName == normalizedName), cancellationToken);
    }

    private async Task<bool> DeleteAsync(Func<IQueryable<NugetPackage>, IQueryable<NugetPackage>> filter,
        CancellationToken cancellationToken)
    {
        return await _databaseFactory.RunInTransactionAsync(async db =>
        {
            var packages = await filter(db.Set<NugetPackage>()
                    .Include(p => p.Dependencies)
                    .Include(p => p.PackageTypes)
                    .Include(p => p.TargetFrameworks)
                    .Include(p => p.Authors)
                    .Include(p => p.Tags))
                .ToListAsync(cancellationToken);

            if (packages.Count == 0)
            {
                return false;
            }

            db.RemoveRange(packages);
            await db.CommitAsync(cancellationToken);
            return true;
        }, SystemMasterUser.Create());
    }
}
