/*
 * Serves the WorkDefinitionAgentsViewModel set of the base class's _dbContext as is. The same set
 * supplies the agent rows inside WorkDefinitionCustomDataQuery.Query.
 */
using Microsoft.FeatureManagement;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.Infrastructure.EntityFramework.CustomQueries;

internal sealed class WorkDefinitionAgentsViewModelCustomDataQuery : CustomDataQueryBase<WorkDefinitionAgentsViewModel>
{
    public WorkDefinitionAgentsViewModelCustomDataQuery(IFeatureManager featureManager) : base(featureManager)
    {
    }

    protected override IQueryable<WorkDefinitionAgentsViewModel> QueryInternal() => _dbContext.Set<WorkDefinitionAgentsViewModel>();
}
