using Microsoft.FeatureManagement;
using GalmeRo.Common.Models.CustomQueryModels;

namespace GalmeRo.Infrastructure.EntityFramework.CustomQueries;

/// <summary>
/// Adds no query of its own and relies entirely on the base class.
/// </summary>
internal class ProjectCustomDataQuery : CustomDataQueryBase<ProjectCustomQueryResultItem>
{
    public ProjectCustomDataQuery(IFeatureManager featureManager)
        : base(featureManager)
    {
    }
}
