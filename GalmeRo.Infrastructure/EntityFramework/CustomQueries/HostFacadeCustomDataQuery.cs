/*
 * Declares the host facade custom data query over HostFacadeCustomQueryResultItem; its constructor
 * only forwards the feature manager to the base.
 */
using Microsoft.FeatureManagement;
using GalmeRo.Common.Models.CustomQueryModels;

namespace GalmeRo.Infrastructure.EntityFramework.CustomQueries;

internal partial class HostFacadeCustomDataQuery : CustomDataQueryBase<HostFacadeCustomQueryResultItem>
{
    public HostFacadeCustomDataQuery(IFeatureManager featureManager) : base(featureManager)
    {
    }
}
