using Microsoft.FeatureManagement;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.CustomQueryModels;

namespace GalmeRo.Infrastructure.EntityFramework.CustomQueries;

/// <summary>
/// Adds nothing to the base query for work definitions.
/// </summary>
internal sealed class WorkDefinitionCustomDataQuery : CustomDataQueryBase<WorkDefinitionQueryResultItem>
{
    public WorkDefinitionCustomDataQuery(IFeatureManager featureManager)
        : base(featureManager)
    {
    }
}
