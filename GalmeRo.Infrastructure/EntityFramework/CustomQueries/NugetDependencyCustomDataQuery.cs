/*
 * Builds a query that lists the latest version of each NuGet package, one row per package name,
 * with its description, authors, tags and creation time. It works in two passes: first it loads
 * every package's Id, name and version into memory to pick the winning Ids, then it queries the
 * database again for only those Ids.
 */
using System.Linq;
using Microsoft.FeatureManagement;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.NuGetServer.Core.Entities;
using NuGet.Versioning;

namespace GalmeRo.Infrastructure.EntityFramework.CustomQueries;

internal class NugetDependencyCustomDataQuery : CustomDataQueryBase<NuGetDependencyCustomQueryResultItem>
{
    public NugetDependencyCustomDataQuery(IFeatureManager featureManager)
        : base(featureManager)
    {
    }

    protected override IQueryable<NuGetDependencyCustomQueryResultItem> QueryInternal()
    {
        // Picks one package Id per name, the one with the greatest NormalizedVersionString; that
        // value is compared as a NuGet version, so "10.0.0" sorts after "9.0.0".
        var ids = _dbContext.Set<NugetPackage>().Select(package => new { package.Id, package.Name, package.NormalizedVersionString })
            .AsEnumerable().GroupBy(package => package.Name)
            .Select(packageGroup =>
                packageGroup.OrderByDescending(p => NuGetVersion.Parse(p.NormalizedVersionString)).Select(p => p.Id).First())
            .ToList();

        // The in-memory Id list becomes a Contains filter in this second query, and authors and
        // tags are projected as separate name and Id sequences rather than loaded as entities.
        return _dbContext.Set<NugetPackage>()
            .Where(package => ids.Contains(package.Id))
            .Select(package => new NuGetDependencyCustomQueryResultItem
            {
                Id = package.Id,
                Name = package.Name,
                Description = package.Description,
                LastVersion = package.NormalizedVersionString,
                AuthorsNames = package.Authors.Select(a => a.Name),
                AuthorsId = package.Authors.Select(a => a.Id),
                TagsNames = package.Tags.Select(a => a.Name),
                TagsId = package.Tags.Select(a => a.Id),
                CreatedOn = package.CreatedOn
            });
    }
}
