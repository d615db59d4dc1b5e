/*
 * Yields the same rows, filter and columns as WorkDefinitionCustomDataQuery by calling its static
 * Query with WorkDefinitionCountQueryResultItem as the type to build. That type must derive from
 * WorkDefinitionQueryResultItem and have a parameterless constructor.
 */
using Microsoft.FeatureManagement;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.Infrastructure.EntityFramework.CustomQueries;

internal sealed class WorkDefinitionCountCustomDataQuery : CustomDataQueryBase<WorkDefinitionCountQueryResultItem>
{
    public WorkDefinitionCountCustomDataQuery(IFeatureManager featureManager)
        : base(featureManager)
    {
    }

    protected override IQueryable<WorkDefinitionCountQueryResultItem> QueryInternal()
        => WorkDefinitionCustomDataQuery.Query<WorkDefinitionCountQueryResultItem>(_dbContext);
}
