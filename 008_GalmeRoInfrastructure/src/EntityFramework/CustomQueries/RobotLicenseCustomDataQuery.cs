using Microsoft.FeatureManagement;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.Infrastructure.EntityFramework.CustomQueries;

/// <summary>
/// Adds nothing to the base query for robot licences; all behaviour comes from the base class.
/// </summary>
internal sealed class RobotLicenseCustomDataQuery : CustomDataQueryBase<RobotLicenseCustomQueryResultItem>
{
    public RobotLicenseCustomDataQuery(IFeatureManager featureManager)
        : base(featureManager)
    {
    }
}
