/*
 * Releases workflow state left over from earlier runs, but only on a non-cluster deployment. It
 * returns early when no workflow schema exists. Otherwise it stops each schema whose last status
 * is in progress and that has a recorded instance, then clears all awaiting states, and finally
 * asks the runner to cancel running instances. Any exception along the way is logged rather than
 * rethrown, so the caller is never interrupted.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Extensions;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Workflows.Core.Data.Models;
using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Core.Workflows;
using GalmeRo.Workflows.Services.Contracts;

namespace GalmeRo.Workflows.Services;

public sealed class WorkflowResourcesCleaner(
    IConfiguration configuration,
    IMasterDatabaseFactory databaseFactory,
    IWorkflowListService workflowListService,
    IWorkflowAwaitingStateService workflowAwaitingStateService,
    IMasterWorkflowRunner workflowRunner,
    ILogger<WorkflowResourcesCleaner> logger) : IWorkflowResourcesCleaner
{
    private readonly IConfiguration _configuration = configuration;
    private readonly IMasterDatabaseFactory _databaseFactory = databaseFactory;
    private readonly IWorkflowListService _workflowListService = workflowListService;
    private readonly IWorkflowAwaitingStateService _workflowAwaitingStateService = workflowAwaitingStateService;
    private readonly IMasterWorkflowRunner _workflowRunner = workflowRunner;
    private readonly ILogger<WorkflowResourcesCleaner> _logger = logger;

    public async Task CleanAsync(CancellationToken? cancellationToken = default)
    {
        if(_configuration.IsCluster())
            return;

        try
        {
            if(!await CheckIfAnyWorkflowExistsAsync())
                return;

            // A null token becomes CancellationToken.None, so reading Value further down cannot
            // fail.
            cancellationToken ??= CancellationToken.None;

            await CancelWorkflowSchemasInProgressAsync();

            await _workflowAwaitingStateService.CleanAllAwaitingStatesAsync();

            await _workflowRunner.CancelRunningWorkflowInstancesAsync(cancellationToken.Value);
        }
        catch(Exception exception)
        {
            _logger.LogError(exception, "An error occurred during workflow resources cleaning {Message}", exception.Message);
        }
    }

    private async Task<bool> CheckIfAnyWorkflowExistsAsync()
    {
        return await _databaseFactory.HasAnyAsync<WorkflowSchema>(p => true);
    }

    private async Task CancelWorkflowSchemasInProgressAsync()
    {
        // Only schemas that have a recorded last instance are selected, and the ids are
        // materialized into a list before any schema is stopped.
        var inProgressWorkflowSchemaIds = await _databaseFactory.QueryAsync<WorkflowSchema, List<long>>(items =>
            items.Where(p => p.LastStatus == WorkflowStatuses.InProgress && p.LastInstanceId != null)
                .Select(p => p.Id)
                .ToListAsync());

        foreach (var workflowSchemaId in inProgressWorkflowSchemaIds)
        {
            // Schemas are stopped one at a time, and an exception on one ends the loop and skips
            // the later cleanup steps, which the outer catch then logs.
            await _workflowListService.StopWorkflowAsync(workflowSchemaId, false);
        }
    }
}
