/*
 * Returns the Last10WorkItemsByWorkDefinitionViewModel set of the context unchanged as this
 * query's source, with no filter, join or projection applied.
 */
using System.Linq;
using Microsoft.FeatureManagement;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.Infrastructure.EntityFramework.CustomQueries;

internal sealed class Last10WorkItemsByWorkDefinitionCustomDataQuery : CustomDataQueryBase<Last10WorkItemsByWorkDefinitionViewModel>
{
    public Last10WorkItemsByWorkDefinitionCustomDataQuery(IFeatureManager featureManager)
        : base(featureManager)
    {
    }

    protected override IQueryable<Last10WorkItemsByWorkDefinitionViewModel> QueryInternal()
    {
        return _dbContext.Set<Last10WorkItemsByWorkDefinitionViewModel>();
    }
}
