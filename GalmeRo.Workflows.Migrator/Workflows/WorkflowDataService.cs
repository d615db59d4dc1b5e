/*
 * Gives the migrator its data access. Create and update calls pass straight through to
 * IWorkflowSchemaService. The two list queries read WorkflowSchema rows through the master
 * database factory as a system master user, and each loads its matches into a list before
 * returning.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using GalmeRo.Common.Common;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Workflows.Activities;
using GalmeRo.Workflows.Contracts.Models.Presentation;
using GalmeRo.Workflows.Contracts.Models.Schemas;
using GalmeRo.Workflows.Core.Data.Models;
using GalmeRo.Workflows.Services.Contracts;

namespace GalmeRo.Workflows.Migrator.Workflows;

internal sealed class WorkflowDataService : IWorkflowDataService
{
    private readonly IWorkflowSchemaService _workflowSchemaService;
    private readonly IMasterDatabaseFactory _databaseFactory;

    public WorkflowDataService(IWorkflowSchemaService workflowSchemaService, IMasterDatabaseFactory databaseFactory)
    {
        _workflowSchemaService = workflowSchemaService;
        _databaseFactory = databaseFactory;
    }

    public async Task<long> CreateWorkflowSchemaAsync(WorkflowSchemaModelCreate model)
    {
        return await _workflowSchemaService.CreateAsync(model);
    }

    public async Task<long> UpdateWorkflowSchemaAsync(WorkflowSchemaModelUpdate model)
    {
        return await _workflowSchemaService.UpdateAsync(model);
    }

    /// <summary>
    /// The migrator saves converted schemas through this method, which calls UpdateMigratedAsync on
    /// the schema service rather than UpdateAsync.
    /// </summary>
    public async Task<long> UpdateMigratedWorkflowSchemaAsync(WorkflowSchemaModelUpdate model)
    {
        return await _workflowSchemaService.UpdateMigratedAsync(model);
    }

    public async Task<List<WorkflowSchema>> ListWorkflow30SchemasAsync()
    {
        // Schemas with no Version are the ones listed as 3.0, and deleted schemas are left out.
        return await _databaseFactory.QueryAsync(async (IQueryable<WorkflowSchema> schemas) =>
            await schemas.Where(x => x.Version == null && !x.IsDeleted).ToListAsync(), null, SystemMasterUser.Create());
    }

    public async Task<List<WorkflowSchema>> ListWorkflow31SchemasAsync()
    {
        // Full type names are matched as substrings of the stored Schema text, so a schema is
        // picked when it mentions any of these three activities, whatever its Version.
        var activityNames = new[]
        {
            typeof(EmailMonitoringActivity).FullName!,
            typeof(ConfirmationActivity).FullName!,
            typeof(SendEmailActivity).FullName!
        };

        return await _databaseFactory.QueryAsync(async (IQueryable<WorkflowSchema> schemas) =>
                await schemas
                    .Where(x =>
                        !x.IsDeleted &&
                        x.Schema != null &&
                        activityNames.Any(name => x.Schema!.Contains(name)))
                    .ToListAsync(), null, SystemMasterUser.Create());
    }
}
