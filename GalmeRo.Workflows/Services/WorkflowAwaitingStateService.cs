/*
 * Stores and removes records of workflow activities that are awaiting completion. Every change
 * opens its own transaction through the database factory and commits inside it. Reads go through a
 * query helper that loads no related data, and AutoMapper maps the results to contract items.
 * Records are addressed by workflow instance and activity id, by unique activity name, or by
 * workflow schema id.
 */
using AutoMapper;
using Master.Common;
using Microsoft.EntityFrameworkCore;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Workflows.Core.Data.Models;
using GalmeRo.Workflows.Core.Models.State;
using GalmeRo.Workflows.Core.Workflows;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GalmeRo.Workflows.Services;

internal partial class WorkflowAwaitingStateService : IWorkflowAwaitingStateService
{
    private readonly IMasterDatabaseFactory _databaseFactory;
    private readonly IDateTimeProvider _dateTimeProvider;
    private readonly IMapper _mapper;

    public WorkflowAwaitingStateService(IMasterDatabaseFactory databaseFactory, IDateTimeProvider dateTimeProvider, IMapper mapper)
    {
        _databaseFactory = databaseFactory;
        _dateTimeProvider = dateTimeProvider;
        _mapper = mapper;
    }

    public async Task<List<WorkflowAwaitingStateItem>> ListCurrentAwaitingStatesAsync(string? uniqueActivityName = null)
    {
        // A null or empty name lists every awaiting state; otherwise only exact name matches are
        // returned. The filter is part of the query itself.
        var result = await GetAwaitingStatesWithoutIncludesAsync(async query => await query.Where(x => string.IsNullOrEmpty(uniqueActivityName) || x.UniqueActivityName == uniqueActivityName).ToListAsync());

        return _mapper.Map<List<WorkflowAwaitingStateItem>>(result);
    }

    public async Task AddAwaitingStateAsync(WorkflowAwaitingStateModelCreate model)
    {
        await _databaseFactory.RunInTransactionAsync(async database =>
        {
            // The creation time comes from the injected provider, not from the system clock.
            var workflowAwaitingState = new WorkflowAwaitingState(model, _dateTimeProvider.Now);
            database.Insert(workflowAwaitingState);

            await database.CommitAsync();
        }, null);
    }

    public async Task RemoveAwaitingStateAsync(Guid workflowInstanceId, Guid activityId)
    {
        await _databaseFactory.RunInTransactionAsync(async database =>
        {
            // Looks up the one record for this instance and activity pair and removes it.
            var result = await database.FindOrThrowAsync<WorkflowAwaitingState>(x => x.WorkflowInstanceId == workflowInstanceId && x.ActivityId == activityId);
            database.Remove(result);
            await database.CommitAsync();
        }, null);
    }

    public async Task CleanAllAwaitingStatesAsync()
    {
        await _databaseFactory.RunInTransactionAsync(async database =>
        {
            // IgnoreQueryFilters makes the bulk delete cover rows hidden by global query filters.
            // ExecuteDeleteAsync issues the delete directly in the database without loading the
            // entities.
            await database.Set<WorkflowAwaitingState>().IgnoreQueryFilters().ExecuteDeleteAsync();

            await database.CommitAsync();
        }, null);
    }

    public async Task TryRemoveAllStatesBySchemaIdAsync(long workflowSchemaId)
    {
        await _databaseFactory.RunInTransactionAsync(async database =>
        {
            var data = await database.FindAll<WorkflowAwaitingState>(x => x.WorkflowSchemaId == workflowSchemaId).ToListAsync();

            // When no states exist for the schema, nothing is removed and no commit runs.
            if (data.Count > 0)
            {
                database.RemoveRange(data);

                await database.CommitAsync();
            }
        }, null);
    }

    /// <summary>
    /// Runs the query over awaiting states without loading any related data.
    /// </summary>
    private async Task<List<WorkflowAwaitingState>> GetAwaitingStatesWithoutIncludesAsync(
        Func<IQueryable<WorkflowAwaitingState>, Task<List<WorkflowAwaitingState>>> query)
    {
        return await _databaseFactory.QueryAsync(query, QueryInclude<WorkflowAwaitingState>.Empty());
    }
}
