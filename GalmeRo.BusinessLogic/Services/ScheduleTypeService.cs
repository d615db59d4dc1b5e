/*
 * Serves the list, lookup and create/update/delete operations for schedule definitions over a
 * database factory that runs queries and transactions. For listing, every definition is loaded
 * into memory and wrapped in a view model carrying a readable CRON description. String-based
 * filters, filter-model filters, ordering and paging are then applied in memory. Writes each run
 * inside their own transaction and commit before returning.
 */
using System.Linq.Dynamic.Core;
using AutoMapper;
using Master.Common;
using Microsoft.EntityFrameworkCore;
using Microsoft.FeatureManagement;
using Microsoft.Extensions.Configuration;
using GalmeRo.BusinessLogic.Abstractions.Models.ScheduleTypes;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Specifications;
using GalmeRo.BusinessLogic.Specifications.ScheduleTypes;
using GalmeRo.Common.Common;
using GalmeRo.Common.Filters;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Identity;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Services.Abstractions;
using GalmeRo.Common.ViewModels;
using GalmeRo.Common.ViewModels.Lists;
using GalmeRo.BusinessLogic.Extensions.Sheduler;

namespace GalmeRo.BusinessLogic.Services;

public class ScheduleTypeService : IScheduleTypeService
{
    /// <summary>
    /// Each read goes through a factory query callback, and each write gets a transaction-scoped db
    /// handle from it.
    /// </summary>
    private readonly IMasterDatabaseFactory _databaseFactory;
    private readonly IDateTimeProvider _dateTimeProvider;
    private readonly IMapper _mapper;

    public ScheduleTypeService(
        IMasterDatabaseFactory databaseFactory,
        IAccessGroupsService groupsService,
        IUsersService usersService,
        IDateTimeProvider dateTimeProvider,
        IMapper mapper)
    {
        _databaseFactory = databaseFactory;
        _dateTimeProvider = dateTimeProvider;
        _mapper = mapper;
    }

    public async Task<ListItemsResult<ScheduleDefinitionListItem>> ListAsync(ScheduleDefinitionListFilter filter, ListSortingModel[] sorters, int skip, int take, string? locale)
    {
        return await _databaseFactory.QueryAsync<ScheduleDefinition, ListItemsResult<ScheduleDefinitionListItem>>(async (query) =>
        {
            var groupQuery = (await _databaseFactory.QueryAsync<AccessGroup>(async (groupQuery) => await groupQuery.ToListAsync())).ToList();
            // AsEnumerable pulls every definition into memory so the CRON description can be
            // computed per row. AsQueryable then lets the dynamic string Where and OrderBy below
            // run against the view model.
            var resultQuery = query
                    .AsEnumerable()
                    .Select(s => new ScheduleTypeViewModel
                    {
                        ScheduleType = s,
                        ExecutionTime = s.ScheduleMode == ScheduleMode.Cron
                            ? CronExpressionExecutor.GetReadableDescriptionOfCRON(s.CronExpression, locale)
                            : string.Empty,
                        CreatedOn = s.CreatedOn,
                        ModifiedOn = s.ModifiedOn
                    })
                    .AsQueryable();

            // The builder receives the date provider and the runtime time zone offset. An empty
            // result means no custom filter applies, so the dynamic Where is skipped.
            var complexFilterString = ExpressionTextBuilder
                .GetCustomFilterString(filter, _dateTimeProvider, RuntimeContext.TimeZoneOffset);
            if (!string.IsNullOrEmpty(complexFilterString))
            {
                resultQuery = resultQuery.Where(complexFilterString);
            }

            resultQuery = resultQuery
                .Where(filter.ToExpression());

            // A fixed Id order when no sorters are given keeps Skip/Take pages stable between
            // calls.
            if (sorters is null || sorters.Length == 0)
            {
                resultQuery = resultQuery.OrderBy(x => x.ScheduleType.Id);
            }
            else
            {
                // Client field names are translated by MapSortingField before the dynamic ordering
                // string is built.
                resultQuery = resultQuery.OrderBy(sorters.ToOrdering(MapSortingField));
            }

            var resultQueryList = resultQuery.Skip(skip).Take(take).ToList();
            // Count runs over the filtered, unpaged query, so it is the total match count rather
            // than the page size. It enumerates the in-memory projection a second time.
            var count = resultQuery.Count();
            return new ListItemsResult<ScheduleDefinitionListItem>(
                (resultQueryList.Select(x => new ScheduleDefinitionListItem(x)).ToList()),
                count);
        });
    }

    public async Task<ScheduleDefinitionModelEdit> GetByIdAsync(long id)
    {
        // Schedulers are included so the mapper can fill the edit model's related data.
        var scheduleType = await _databaseFactory.GetByIdOrThrowAsync<ScheduleDefinition>(
            id, 
            QueryInclude<ScheduleDefinition>.Define(x => x.Include(i => i.Schedulers)));

        return _mapper.Map<ScheduleDefinitionModelEdit>(scheduleType);
    }

    public async Task<ScheduleDefinition> FindByNameAsync(string name) =>
        await _databaseFactory.QuerySingleOrThrowAsync<ScheduleDefinition>((scheduleTypes) => scheduleTypes.FirstOrDefaultAsync(p => p.Name == name));

    public async Task<bool> CheckIfExistsAsync(long id) =>
        await _databaseFactory.HasAnyAsync<ScheduleDefinition>(p => p.Id == id);

    public async Task<List<IdTitlePair>> FindByModeAsync(ScheduleTypeMode mode)
    {
        // None returns every definition ordered by Id. Every other value is converted to
        // ScheduleMode by its member name, e.g. Cron becomes "Cron" and then ScheduleMode.Cron.
        // Enum.Parse throws ArgumentException if a name has no counterpart in ScheduleMode.
        switch (mode)
        {
            case ScheduleTypeMode.None: return await ListAllScheduleDefinitionsAsync();
            case ScheduleTypeMode.Cron:
            case ScheduleTypeMode.Calendar:
            default:
                var scheduleMode = (ScheduleMode)Enum.Parse(typeof(ScheduleMode), mode.ToString());
                return await _databaseFactory.QueryAsync<ScheduleDefinition, List<IdTitlePair>>(async items => await items.Where(p => p.ScheduleMode == scheduleMode)
                    .Select(p => new IdTitlePair(p.Id, p.Name))
                    .ToListAsync());
        }
    }

    public async Task<List<IdTitlePair>> ListAllScheduleDefinitionsAsync()
    {
        return (await _databaseFactory.QueryAsync<ScheduleDefinition, IdTitlePair>(async items =>
        {
            return await items.OrderBy(x => x.Id).Select(x => new IdTitlePair(x.Id, x.Name)).ToListAsync();
        }, QueryInclude<ScheduleDefinition>.Empty())).ToList();
    }

    /// <summary>
    /// Maps client sort keys to view-model property paths, e.g. "name" becomes "ScheduleType.Name".
    /// Null, empty or unknown keys are returned unchanged, so they must already be valid paths.
    /// </summary>
    private string MapSortingField(string field)
    {
        var map = new Dictionary<string, string>
        {
            ["name"] = $"{nameof(ScheduleTypeViewModel.ScheduleType)}.{nameof(ScheduleDefinition.Name)}",
            ["scheduleMode"] = $"{nameof(ScheduleTypeViewModel.ScheduleType)}.{nameof(ScheduleDefinition.ScheduleMode)}",
            ["executionTime"] = $"{nameof(ScheduleTypeViewModel.ExecutionTime)}",
            ["accessGroup"] = "AccessGroup.Name"
        };

        return !string.IsNullOrEmpty(field) && map.TryGetValue(field, out var mappedField)
            ? mappedField
            : field;
    }

    public async Task<long> AddAsync(ScheduleDefinitionModelCreate model)
    {
        return await _databaseFactory.RunInTransactionAsync(async (db) =>
        {
            var scheduleType = _mapper.Map<ScheduleDefinition>(model);

            db.Insert(scheduleType);
            await db.CommitAsync();

            // The Id is read after CommitAsync, once the insert has been saved.
            return scheduleType.Id;
        });
    }

    public async Task UpdateAsync(ScheduleDefinitionModelEdit model)
    {
        await _databaseFactory.RunInTransactionAsync(async (db) =>
        {
            var scheduleType = await db.GetByIdOrThrowAsync<ScheduleDefinition>(model.Id);

            // Name and mode are always overwritten. Only the fields of the new mode are copied.
            // When switching from Cron to Calendar, the old CronExpression stays stored, and the
            // calendar fields likewise stay stored the other way round.
            scheduleType.Name = model.Name;
            scheduleType.ScheduleMode = model.ScheduleMode;

            switch (model.ScheduleMode)
            {
                case ScheduleMode.Cron:
                    scheduleType.CronExpression = model.CronExpression;
                    break;
                case ScheduleMode.Calendar:
                    scheduleType.CalendarStartTimes = model.CalendarStartTimes;
                    scheduleType.CalendarData = model.CalendarData;
                    break;
            }

            db.Update(scheduleType);
            await db.CommitAsync();
        });
    }

    public async Task DeleteAsync(long id)
    {
        await _databaseFactory.RunInTransactionAsync(async (db) =>
        {
            // The entity is loaded first, so an unknown id goes through GetByIdOrThrowAsync before
            // Remove is called.
            var scheduleType = await db.GetByIdOrThrowAsync<ScheduleDefinition>(id);

            db.Remove(scheduleType);
            await db.CommitAsync();
        });
    }
}
