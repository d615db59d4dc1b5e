/*
 * Declares the host custom data query over HostCustomQueryResultItem; its constructor only
 * forwards the feature manager to the base.
 */
using Microsoft.FeatureManagement;
using GalmeRo.Common.Models.CustomQueryModels;

namespace GalmeRo.Infrastructure.EntityFramework.CustomQueries;

internal partial class HostCustomDataQuery : CustomDataQueryBase<HostCustomQueryResultItem>
{
    public HostCustomDataQuery(IFeatureManager featureManager) : base(featureManager)
    {
    }
}
