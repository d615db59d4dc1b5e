/*
 * Builds one query that, for each access group, lists the user groups, agent groups and other
 * records that reference it, giving the Id and a display name for each. Fourteen child queries
 * first reduce their tables to a common shape of AccessGroupId, Id and Name. The final projection
 * then folds these into one AccessGroupDeleteResult per group, filtering each child query by the
 * group's Id. Nothing runs here; the database is queried only when the caller enumerates the
 * result.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Microsoft.FeatureManagement;
using GalmeRo.BusinessLogic.Abstractions.Models.AccessGroups;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Idp.Entities;
using GalmeRo.Workflows.Core.Data.Models;

namespace GalmeRo.Infrastructure.EntityFramework.CustomQueries;

/// <summary>
/// The feature manager is passed unchanged to the base class; this class adds only the query shape.
/// </summary>
internal sealed class AccessGroupDeleteCustomDataQuery(IFeatureManager featureManager) : CustomDataQueryBase<AccessGroupDeleteResult>(featureManager)
{
    /// <summary>
    /// Returns a composable IQueryable, so callers can still add a filter, for example on a single
    /// AccessGroupId, before it is executed.
    /// </summary>
    protected override IQueryable<AccessGroupDeleteResult> QueryInternal()
    {
        // Because the result is projected into a non-entity type, EF Core builds the data from the
        // Select below, and the user and agent group names are read through the navigation
        // collections there.
        var result = _dbContext
            .Set<AccessGroup>()
            .Include(i => i.UserGroups)
            .Include(i => i.AgentGroups);

        #region Child collections queries

        // Each child query stays deferred and is embedded in the outer projection as a correlated
        // subquery, so none of them reaches the database on its own. The shared anonymous shape
        // lets every one be filtered and mapped the same way below.
        var agentsQuery = _dbContext.Set<AgentFacade>().Include(i => i.Agent).Select(agent => new { agent.AccessGroupId, agent.Agent.Id, agent.Agent.Name });
        var hostsQuery = _dbContext.Set<HostFacade>().Include(i => i.Host).Select(host => new { host.AccessGroupId, host.Host.Id, host.Host.Name });
        var rpaProjectsQuery = _dbContext.Set<RpaProject>().Select(rpaProject => new { rpaProject.AccessGroupId, rpaProject.Id, rpaProject.Name });
        var rpaProjectTemplatesQuery = _dbContext.Set<RpaProjectTemplate>().Select(rpaProjectTemplate => new { rpaProjectTemplate.AccessGroupId, rpaProjectTemplate.Id, rpaProjectTemplate.Name });
        var workDefinitionsQuery = _dbContext.Set<WorkDefinition>().Select(workDefinition => new { workDefinition.AccessGroupId, workDefinition.Id, workDefinition.Name });
        var workQueuesQuery = _dbContext.Set<WorkQueue>().Select(workQueue => new { workQueue.AccessGroupId, workQueue.Id, workQueue.Name });
        var workflowSchemasQuery = _dbContext.Set<WorkflowSchema>().Select(workflowSchema => new { workflowSchema.AccessGroupId, workflowSchema.Id, workflowSchema.Name });
        // Schedulers take their display name from the Id, so a scheduler with Id 42 is listed as
        // "42".
        var schedulersQuery = _dbContext.Set<Scheduler>().Select(scheduler => new { scheduler.AccessGroupId, scheduler.Id, Name = scheduler.Id.ToString() });
        // Parameters use their Key as the display name.
        var rpaParametersQuery = _dbContext.Set<RpaParameter>().Select(rpaParameter => new { rpaParameter.AccessGroupId, rpaParameter.Id, Name = rpaParameter.Key });
        var dataQueuesQuery = _dbContext.Set<DataQueue>().Select(dataQueue => new { dataQueue.AccessGroupId, dataQueue.Id, dataQueue.Name });
        var idpTemplatesQuery = _dbContext.Set<IdpTemplate>().Select(idpTemplate => new { idpTemplate.AccessGroupId, idpTemplate.Id, idpTemplate.Name });
        var robotLicensesQuery = _dbContext.Set<RobotLicense>().Select(robotLicense => new { robotLicense.AccessGroupId, robotLicense.Id, robotLicense.Name });

        #endregion

        // Every access group yields exactly one result. A list is empty, not null, when no row of
        // that kind has a matching AccessGroupId. Each Id must fit the long key of
        // KeyValuePair<long, string>.
        return result.Select(accessGroup => new AccessGroupDeleteResult
        {
            AccessGroupId = accessGroup.Id,
            UserGroups = accessGroup.UserGroups.Select(s => s.Name).ToList(),
            AgentGroups = accessGroup.AgentGroups.Select(s => s.Name).ToList(),
            Agents = agentsQuery.Where(w => w.AccessGroupId == accessGroup.Id).Select(s => new KeyValuePair<long, string>(s.Id, s.Name)).ToList(),
            Hosts = hostsQuery.Where(w => w.AccessGroupId == accessGroup.Id).Select(s => new KeyValuePair<long, string>(s.Id, s.Name)).ToList(),
            RpaProjects = rpaProjectsQuery.Where(w => w.AccessGroupId == accessGroup.Id).Select(s => new KeyValuePair<long, string>(s.Id, s.Name)).ToList(),
            RpaProjectTemplates = rpaProjectTemplatesQuery.Where(w => w.AccessGroupId == accessGroup.Id).Select(s => new KeyValuePair<long, string>(s.Id, s.Name)).ToList(),
            WorkDefinitions = workDefinitionsQuery.Where(w => w.AccessGroupId == accessGroup.Id).Select(s => new KeyValuePair<long, string>(s.Id, s.Name)).ToList(),
            WorkQueues = workQueuesQuery.Where(w => w.AccessGroupId == accessGroup.Id).Select(s => new KeyValuePair<long, string>(s.Id, s.Name)).ToList(),
            WorkflowSchemas = workflowSchemasQuery.Where(w => w.AccessGroupId == accessGroup.Id).Select(s => new KeyValuePair<long, string>(s.Id, s.Name)).ToList(),
            Schedulers = schedulersQuery.Where(w => w.AccessGroupId == accessGroup.Id).Select(s => new KeyValuePair<long, string>(s.Id, s.Name)).ToList(),
            RpaParameters = rpaParametersQuery.Where(w => w.AccessGroupId == accessGroup.Id).Select(s => new KeyValuePair<long, string>(s.Id, s.Name)).ToList(),
            DataQueues = dataQueuesQuery.Where(w => w.AccessGroupId == accessGroup.Id).Select(s => new KeyValuePair<long, string>(s.Id, s.Name)).ToList(),
            IdpTemplates = idpTemplatesQuery.Where(w => w.AccessGroupId == accessGroup.Id).Select(s => new KeyValuePair<long, string>(s.Id, s.Name)).ToList(),
            RobotLicenses = robotLicensesQuery.Where(w => w.AccessGroupId == accessGroup.Id).Select(s => new KeyValuePair<long, string>(s.Id, s.Name)).ToList()
        });
    }
}
