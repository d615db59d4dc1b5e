using Microsoft.FeatureManagement;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.Infrastructure.EntityFramework.CustomQueries;

/// <summary>
/// Adds nothing to the base query for work items.
/// </summary>
internal class WorkItemCustomDataQuery : CustomDataQueryBase<WorkItemCustomQueryResultItem>
{
    public WorkItemCustomDataQuery(IFeatureManager featureManager)
        : base(featureManager)
    {
    }
}
