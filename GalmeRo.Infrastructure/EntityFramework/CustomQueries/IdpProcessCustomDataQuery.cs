/*
 * Declares the IdP process custom data query over IdpProcessCustomQueryResultItem; its constructor
 * only forwards the feature manager to the base class.
 */
using GalmeRo.Common.Models.CustomQueryModels;
using Microsoft.FeatureManagement;

namespace GalmeRo.Infrastructure.EntityFramework.CustomQueries;

internal sealed partial class IdpProcessCustomDataQuery : CustomDataQueryBase<IdpProcessCustomQueryResultItem>
{
    public IdpProcessCustomDataQuery(IFeatureManager featureManager) : base(featureManager)
    {
    }
}
