/*
 * Looks up a NugetPackage by Id with its related collections and license eager-loaded by default.
 * GetById routes the caller's query through GetFullEntityGraph, which applies the Include delegate
 * unless it has been set to null.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.NuGetServer.Core.Entities;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal class NugetPackageEntitySelector : IEntitySelector<NugetPackage>
{
    public async Task<NugetPackage?> GetById(long id, IQueryable<NugetPackage> query, CancellationToken cancellationToken = default)
    {
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(p => p.Id == id, cancellationToken);
    }

    public IQueryable<NugetPackage> GetFullEntityGraph(IQueryable<NugetPackage> query)
    {
        if (Include == null)
        {
            return query;
        }

        return Include(query);
    }

    /// <summary>
    /// By default loads six navigations in one query. Assigning null or another delegate changes
    /// what every later GetById call on this instance returns.
    /// </summary>
    public Func<IQueryable<NugetPackage>, IIncludableQueryable<NugetPackage, object>>? Include { get; set; } = source => source.Include(p => p.PackageTypes)
        .Include(p => p.Dependencies)
        .Include(p => p.TargetFrameworks)
        .Include(p => p.Tags)
        .Include(p => p.Authors)
        .Include(p => p.License);
}
