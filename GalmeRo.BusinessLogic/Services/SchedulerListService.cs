/*
 * Lists, reads, creates, updates and deletes scheduler records through a database factory, and
 * keeps a scheduling service's jobs in line with each record's active flag. Listing builds a
 * filtered, sorted query, loads every matching row, computes next execution times in memory, then
 * may re-sort by that time before paging. Create and update commit their transaction first, then
 * re-read the record by id and either register or remove its job, so the job is built from
 * committed data. Delete removes only the database row and does not call the scheduling service.
 */
using System.Linq.Dynamic.Core;
using AutoMapper;
using Master.Common;
using Microsoft.EntityFrameworkCore;
using GalmeRo.Common.Extensions;
using GalmeRo.Common.Filters;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.ViewModels.Lists;
using GalmeRo.BusinessLogic.Abstractions.Models.Schedulers;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Extensions;
using GalmeRo.BusinessLogic.Specifications;
using GalmeRo.BusinessLogic.Specifications.Schedulers;
using GalmeRo.BusinessLogic.Specifications.Tasks;
using GalmeRo.Common.Infrastructure.CustomQueries;
using GalmeRo.Workflows.Core.Data.Models;

namespace GalmeRo.BusinessLogic.Services;

public class SchedulerListService : ISchedulerListService
{
    private readonly IMasterDatabaseFactory _databaseFactory;
    private readonly IDateTimeProvider _dateTimeProvider;
    private readonly IMapper _mapper;
    private readonly ISchedulerService _schedulerService;

    public SchedulerListService(IMasterDatabaseFactory databaseFactory,
        IDateTimeProvider dateTimeProvider, 
        IMapper mapper, 
        ISchedulerService schedulerService)
    {
        _databaseFactory = databaseFactory;
        _dateTimeProvider = dateTimeProvider;
        _mapper = mapper;
        _schedulerService = schedulerService;
    }

    /// <summary>
    /// Paging is done in memory after all filtered rows are loaded, because the next execution time
    /// only exists once rows are loaded and cannot be sorted on in the database.
    /// </summary>
    public async Task<ListItemsResult<SchedulerListItem>> ListAsync(SchedulerListFilter filter, ListSortingModel[] sorters, int skip,
        int take)
    {
        return await _databaseFactory.RunCustomQueryAsync<SchedulerCustomQueryResultItem,
            ListItemsResult<SchedulerListItem>>(async queryProvider =>
        {
            var query = queryProvider.Query();

            // The custom filter is a text expression applied through System.Linq.Dynamic.Core's
            // string Where; a null or empty string adds no condition.
            string? customFilterString = SchedulerExpressionTextBuilder.GetCustomFilterString(filter);

            if (!string.IsNullOrEmpty(customFilterString))
            {
                query = query.Where(customFilterString);
            }

            // This runs before ToExpression, so any change it makes to the filter is part of the
            // expression built next.
            filter.UpdateAccessGroupFastFilterFromGlobalFilter();

            query = query.Where(filter.ToExpression());

            // Only the first nextExecutionTime sorter is pulled out of the database ordering and
            // applied after loading.
            var nextExecutionTimeSorter = sorters?.FirstOrDefault(f => f.Field == "nextExecutionTime");

            if (nextExecutionTimeSorter != null)
            {
                sorters = sorters!.Except([nextExecutionTimeSorter]).ToArray();
            }

            // With no sorters left, ordering by Id keeps results in a fixed order; otherwise
            // MapSortingField turns client field names into property paths for the dynamic
            // OrderBy.
            if (sorters is null || sorters.Length == 0)
            {
                query = query.OrderBy(x => x.Id);
            }
            else
            {
                query = query.OrderBy(sorters.ToOrdering(MapSortingField));
            }

            // The count runs on the filtered query before paging, so totalCount is the full number
            // of matches.
            var totalCount = await query.CountAsync();
            var result = await query.ToListAsync();
            result.ForEach(x => x.SetNextExecutionTime(_dateTimeProvider));

            // LINQ's OrderBy is stable, so for sorters [isActive asc, nextExecutionTime desc] rows
            // end up by next execution time descending, and rows with equal times keep the
            // database order by IsActive.
            if (nextExecutionTimeSorter != null)
            {
                result = nextExecutionTimeSorter.Dir == SortType.Asc
                    ? result.OrderBy(o => o.NextExecutionTime).ToList()
                    : result.OrderByDescending(o => o.NextExecutionTime).ToList();
            }

            // For example, with skip 20 and take 10 on 35 loaded rows, rows 21 to 30 are returned
            // with totalCount 35.
            result = result.Skip(skip).Take(take).ToList();

            return new ListItemsResult<SchedulerListItem>(result.Select(x => new SchedulerListItem(x)).ToList(), totalCount);
        });
    }
    
    public async Task<SchedulerModelEdit?> GetByIdAsync(long id)
    {
        var entity = await _databaseFactory.GetByIdOrThrowAsync<Scheduler>(id);
        return _mapper.Map<SchedulerModelEdit>(entity);
    }

    public async Task<IEnumerable<Scheduler>> GetAllAsync(string? accessGroupName = null)
    {
        // A null or empty name returns every scheduler; otherwise only schedulers whose access
        // group has exactly that name, so ones without an access group are left out.
        // ScheduleDefinition is loaded with each.
        return await _databaseFactory.QueryAsync(async query => await query
            .Where(p => string.IsNullOrEmpty(accessGroupName) || p.AccessGroup != null && p.AccessGroup.Name == accessGroupName)
            .ToListAsync(), QueryInclude<Scheduler>.Define(d =>
            d.Include(x => x.ScheduleDefinition)));
    }

    public async Task<SchedulerModelEdit?> UpdateSchedulerStatusAsync(long id, bool isActive)
    {
        // Unlike UpdateAsync, this changes only the flag and does not add or remove the job.
        return await _databaseFactory.RunInTransactionAsync(async db =>
        {
            var entity = await db.GetByIdOrThrowAsync<Scheduler>(id);
            entity.IsActive = isActive;
            db.Update(entity);
            await db.CommitAsync();

            return _mapper.Map<SchedulerModelEdit>(entity);
        });
    }
    
    public async Task<long> CreateAsync(SchedulerModelCreate model)
    {
        var newSchedulerId = await _databaseFactory.RunInTransactionAsync(async db =>
        {
            var scheduler = _mapper.Map<Scheduler>(model);
            // The referenced records are checked before the insert; when both ids are set, only
            // the work definition is checked.
            await db.GetByIdOrThrowAsync<ScheduleDefinition>(scheduler.ScheduleDefinitionId);

            if (scheduler.WorkDefinitionId.HasValue)
            {
                await db.GetByIdOrThrowAsync<WorkDefinition>(scheduler.WorkDefinitionId.Value);
            }
            else if (scheduler.WorkflowSchemaId.HasValue)
            {
                await db.GetByIdOrThrowAsync<WorkflowSchema>(scheduler.WorkflowSchemaId.Value);
            }
            
            db.Insert(scheduler);
            await db.CommitAsync();
            // The id is read after CommitAsync, once the insert has been saved.
            return scheduler.Id;
        });

        // The job is registered outside the transaction, after commit, so RunScheduler reads the
        // saved record.
        if (model.IsActive)
        {
            await RunScheduler(newSchedulerId);
        }

        return newSchedulerId;
    }

    public async Task<long> UpdateAsync(SchedulerModelEdit model)
    {
        var schedulerId = await _databaseFactory.RunInTransactionAsync(async db =>
        {
            var scheduler = await db.GetByIdOrThrowAsync<Scheduler>(model.Id);

            scheduler.ScheduleDefinitionId = (long)model.ScheduleDefinitionId;
            scheduler.IsActive = model.IsActive;
            scheduler.WorkDefinitionId = model.WorkDefinitionId;
            scheduler.WorkflowSchemaId = model.WorkflowSchemaId;
            scheduler.AuthorTimeZoneOffset = model.AuthorTimeZoneOffset;
            scheduler.AccessGroupId = model.AccessGroupId;

            await db.CommitAsync();
            return scheduler.Id;
        });

        // Every update either adds or refreshes the job for an active scheduler, or removes it for
        // an inactive one.
        if (model.IsActive)
        {
            await RunScheduler(schedulerId);
        }
        else
        {
            await StopScheduler(schedulerId);
        }
        
        return schedulerId;
    }

    public async Task DeleteAsync(long id)
    {
        await _databaseFactory.RunInTransactionAsync(async db =>
        {
            // A stub entity holding only the id is removed, so the row is not loaded first.
            db.Remove(new Scheduler { Id = id });
            await db.CommitAsync();
        });
    }

    /// <summary>
    /// Unknown or empty names pass through unchanged: "accessGroup" becomes "AccessGroup.Name",
    /// while "name" stays "name".
    /// </summary>
    private string MapSortingField(string field)
    {
        var fieldToSortingFieldMapping = new Dictionary<string, string>
        {
            { "isActive", nameof(Scheduler.IsActive) },
            { "workDefinition", "WorkDefinitionName" }, 
            { "workflowDefinition", "WorkflowSchemaName" }, 
            { "scheduleDefinition", $"{nameof(Scheduler.ScheduleDefinition)}.{nameof(ScheduleDefinition.Name)}" },
            { "nextExecutionTime", "NextExecutionTime" },
            { "authorTimeZoneOffset", nameof(Scheduler.AuthorTimeZoneOffset) },
            { "accessGroup", $"{nameof(Scheduler.AccessGroup)}.Name" },
        };
        

        return string.IsNullOrEmpty(field) || !fieldToSortingFieldMapping.TryGetValue(field, out var mappedFieldName) ? field : mappedFieldName;
    }

    private async Task RunScheduler(long schedulerId)
    {
        // Re-reading gives the job service the edit model as stored, not the caller's input.
        var schedulerModel = await GetByIdAsync(schedulerId);
            
        await _schedulerService.AddOrUpdateJobAsync(schedulerModel!);
    }

    private async Task StopScheduler(long schedulerId)
    {
        var schedulerModel = await GetByIdAsync(schedulerId);
            
        await _schedulerService.RemoveJobAsync(schedulerModel!.Id);
    }
}
