/*
 * Uses the background process table directly as the query source, with no projection or filtering
 * before the base class's secured query.
 */
using System.Linq;
using Microsoft.FeatureManagement;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.Infrastructure.EntityFramework.CustomQueries;

internal sealed class BackgroundProcessCustomDataQuery : CustomDataQueryBase<BackgroundProcess>
{
    public BackgroundProcessCustomDataQuery(IFeatureManager featureManager) : base(featureManager)
    { }
    protected override IQueryable<BackgroundProcess> QueryInternal() => _dbContext.Set<BackgroundProcess>();
}
