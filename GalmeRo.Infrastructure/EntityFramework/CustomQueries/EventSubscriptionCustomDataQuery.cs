/*
 * Declares the event subscription custom data query over EventSubscriptionCustomQueryResultItem;
 * its constructor only forwards the feature manager to the base class.
 */
using Microsoft.FeatureManagement;
using GalmeRo.Common.Models.CustomQueryModels;

namespace GalmeRo.Infrastructure.EntityFramework.CustomQueries;

internal sealed partial class EventSubscriptionCustomDataQuery : CustomDataQueryBase<EventSubscriptionCustomQueryResultItem>
{
    public EventSubscriptionCustomDataQuery(IFeatureManager featureManager) : base(featureManager)
    {
    }
}
