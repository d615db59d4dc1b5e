/*
 * Declares the agent custom data query over AgentCustomQueryResultItem; its constructor only
 * forwards the feature manager to the base class.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.FeatureManagement;
using GalmeRo.Common.Models.CustomQueryModels;

namespace GalmeRo.Infrastructure.EntityFramework.CustomQueries;

internal partial class AgentCustomDataQuery : CustomDataQueryBase<AgentCustomQueryResultItem>
{
    public AgentCustomDataQuery(IFeatureManager featureManager) : base(featureManager)
    {
    }
}
