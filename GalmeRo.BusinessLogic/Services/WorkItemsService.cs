/*
 * Reads, creates and stops WorkItem entities. It counts items matching a queue filter, finds the
 * item an agent is currently executing, and creates items from a model inside their own
 * transaction. Stopping follows one pattern in both paths: set the status to Stopped with a
 * timestamp, release any locked resources through the resources manager on the same db, then mark
 * the item for update. FinishItemsWithDeletedDefinitionAsync opens and commits its own
 * transaction, while CompleteWorkItemsAsync works on the caller's db and leaves committing to the
 * caller.
 */
using Microsoft.EntityFrameworkCore;
using GalmeRo.BusinessLogic.Abstractions.Models.WorkItem;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Abstractions.Services.Bll;
using Master.Common;
using GalmeRo.Common.Services;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Filters;
using GalmeRo.Common.Helpers;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using AutoMapper;
using GalmeRo.BusinessLogic.Abstractions.Models.Logs;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.BusinessLogic.Specifications.Works;
using WorkItem = GalmeRo.Common.Models.Entities.WorkItem;

namespace GalmeRo.BusinessLogic.Services;

public class WorkItemsService : IWorkItemsService
{
    private readonly IDateTimeProvider _dateTimeProvider;
    private readonly IMasterDatabaseFactory _databaseFactory;
    private readonly IMapper _mapper;
    private readonly IWorkItemLogsService _workItemLogsService;
    private readonly IWorkItemResourcesManager _workItemResourcesManager;

    public WorkItemsService(IDateTimeProvider dateTimeProvider, IMasterDatabaseFactory databaseFactory, IMapper mapper
        , IWorkItemLogsService workItemLogsService, IWorkItemResourcesManager workItemResourcesManager)
    {
        _dateTimeProvider = dateTimeProvider;
        _databaseFactory = databaseFactory;
        _mapper = mapper;
        _workItemLogsService = workItemLogsService;
        _workItemResourcesManager = workItemResourcesManager;
    }

    public async Task<int> CountItemsAsync(WorkQueueItemsFilter filter)
    {
        return await _databaseFactory.QueryAsync<WorkItem, int>(async workItems =>
        {
            var query = workItems.Where(filter.ToExpression(_dateTimeProvider));
            return await query.CountAsync();
        });
    }

    public async Task<WorkItem?> GetExecutingItemByAgentAsync(long agentId)
    {
        // The result is null when no agent has this id or when the agent has no CurrentWorkItem.
        return await _databaseFactory.QuerySingleAsync<Common.Models.Entities.Agent, WorkItem?>(async agents
            => await agents
                .Where(p => p.Id == agentId)
                .Select(p => p.CurrentWorkItem)
                .SingleOrDefaultAsync());
    }

    public async Task FinishItemsWithDeletedDefinitionAsync()
    {
        // SpecifyKind only relabels Now as UTC without converting it; the same timestamp is used
        // for every item stopped in this run.
        var date = DateTime.SpecifyKind(_dateTimeProvider.Now, DateTimeKind.Utc);
        await _databaseFactory.RunInTransactionAsync(async db =>
        {
            // Picks in-progress items whose work definition is deleted; no related data is
            // included because only the items themselves are changed.
            var definitions = await db.FindAll<WorkItem>(w =>
                    w.WorkStatus == WorkStatus.InProgress
                    && w.WorkDefinition.IsDeleted,
                QueryInclude<WorkItem>.Empty())
                .ToListAsync();

            foreach (var workItem in definitions)
            {
                workItem.SetStatus(WorkStatus.Stopped, date);

                // Releasing the resources in the same db as the status change lets both be
                // committed together.
                await _workItemResourcesManager.ReleaseIfLockedAsync(db, workItem);
                db.Update(workItem);
            }

            // A single commit after the loop writes every stopped item and its released resources
            // at once.
            await db.CommitAsync();
        });
    }

    /// <summary>
    /// No commit happens here, so the changes stay pending on db until the caller commits them.
    /// </summary>
    public async Task CompleteWorkItemsAsync(IMasterDataBase db, IEnumerable<WorkItem> workItems, DateTime date, string comment = "")
    {
        foreach (var workItem in workItems)
        {
            workItem.SetStatus(WorkStatus.Stopped, date);

            await _workItemResourcesManager.ReleaseIfLockedAsync(db, workItem);
            db.Update(workItem);

            // With the default empty comment no log entries are written; otherwise each item gets
            // its own Information entry with the same date.
            if (!string.IsNullOrEmpty(comment))
            {
                await _workItemLogsService.WriteLogsAsync(db, new LogModel()
                {
                    WorkItemId = workItem.Id,
                    Message = new LogMessageModel()
                    {
                        Date = date,
                        Level = LogLevel.Information,
                        Message = comment,
                    }
                });
            }
        }
    }

    public async Task<WorkItem> CreateAsync(WorkItemModelCreate model)
    {
        return await _databaseFactory.RunInTransactionAsync(async db =>
        {
            // The model is mapped to a new entity, inserted and committed in one transaction
            // before it is returned.
            var workItem = _mapper.Map<WorkItem>(model);
            
            db.Insert(workItem);

            await db.CommitAsync();
            return workItem;
        });
    }
}
