/*
 * Lists work items for display by building one shared query in BuildQueryAsync over custom query
 * result rows. ListAsync pages that query and also returns the total match count, while
 * StreamAsync enumerates it without paging. For non-admin users the query only keeps items that
 * have no access group or whose group is one the user holds WorkItemRead permission for. Client
 * sort field names are translated by MapSortingField, and with no sorters the highest Id comes
 * first. GetByIdAsync and GetByIdsAsync read WorkItem entities directly instead.
 */
using System.Linq.Dynamic.Core;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using GalmeRo.BusinessLogic.Abstractions.Services;
using Master.Common;
using GalmeRo.Common.Services;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Filters;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.Identity;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Infrastructure.CustomQueries;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.ViewModels.Lists;
using GalmeRo.BusinessLogic.Specifications;
using GalmeRo.BusinessLogic.Specifications.CustomQueries;
using GalmeRo.BusinessLogic.Specifications.Works;
using WorkItem = GalmeRo.Common.Models.Entities.WorkItem;

namespace GalmeRo.BusinessLogic.Services;

public class WorkItemsListService : IWorkItemsListService
{
    private readonly IDateTimeProvider _dateTimeProvider;
    private readonly IMasterDatabaseFactory _databaseFactory;
    private readonly IMasterUser _currentUser;

    public WorkItemsListService(
        IDateTimeProvider dateTimeProvider,
        IMasterDatabaseFactory databaseFactory,
        IMasterUser currentUser)
    {
        _dateTimeProvider = dateTimeProvider;
        _databaseFactory = databaseFactory;
        _currentUser = currentUser;
    }

    public async Task<ListItemsResult<WorkItemListItem>> ListAsync(WorkItemFilter filter,
        ListSortingModel[] sorters, int skip, int take)
    {
        return await _databaseFactory.RunCustomQueryAsync<WorkItemCustomQueryResultItem, ListItemsResult<WorkItemListItem>>(async queryProvider =>
        {
            var query = await BuildQueryAsync(filter, sorters, queryProvider);
            // The count runs on the full filtered query before Skip/Take, so totalCount is the
            // number of all matches rather than the size of the page.
            var totalCount = await query.CountAsync();

            // With skip 20 and take 10 this returns rows 21 to 30 of the ordered query; rows are
            // loaded first and then mapped to WorkItemListItem in memory.
            return new ListItemsResult<WorkItemListItem>(
                (await query
                    .Skip(skip)
                    .Take(take)
                    .ToListAsync())
                .Select(workViewModel => new WorkItemListItem(workViewModel))
                .ToList(), totalCount);
        });
    }

    public async Task<WorkItem> GetByIdAsync(long id)
    {
        return await _databaseFactory.GetByIdAsync<WorkItem>(id);
    }

    public async Task<List<WorkItem>> GetByIdsAsync(List<long> ids)
    {
        return await _databaseFactory.QueryAsync<WorkItem, List<WorkItem>>(
            async items =>
                await items.Where(p => ids.Contains(p.Id)).ToListAsync(),
            QueryInclude<WorkItem>.Define(x => x
                .Include(i => i.WorkQueue)));
    }

    public IAsyncEnumerable<WorkItemListItem> StreamAsync(WorkItemFilter filter, ListSortingModel[] sorters)
    {
        return _databaseFactory.StreamCustomQueryAsync<WorkItemCustomQueryResultItem, WorkItemListItem>(async queryProvider =>
        {
            var query = await BuildQueryAsync(filter, sorters, queryProvider);

            // Unlike ListAsync there is no count or paging here, so the caller receives every
            // matching row in sort order, each mapped as it is read.
            return query.Select(r => new WorkItemListItem(r)).AsAsyncEnumerable();
        });
    }

    private async Task<IQueryable<WorkItemCustomQueryResultItem>> BuildQueryAsync(WorkItemFilter filter,
        ListSortingModel[]? sorters, ICustomDataQueryProvider<WorkItemCustomQueryResultItem> queryProvider)
    {
        var query = queryProvider.Query();

        // Admins skip the access-group restriction entirely.
        if (!_currentUser.IsAdmin)
        {
            var accessGroupIds = await _currentUser.GetAccessGroupIdsAsync(PermissionEnum.WorkItemRead);
            // Items with a null AccessGroupId are visible to every user; the cast is needed
            // because the column is nullable while the id list holds plain long values.
            query = query.Where(w => w.AccessGroupId == null || (w.AccessGroupId != null && accessGroupIds.Contains((long) w.AccessGroupId)));
        }
        
        // Filtering happens in two stages, a dynamic LINQ string built from the filter (applied
        // only when it is non-empty) and then a typed expression, and the two combine as AND.
        var customWhere = WorkItemListExpressionTextBuilder.GetCustomFilterString(filter, _dateTimeProvider);
        if (!string.IsNullOrEmpty(customWhere))
        {
            query = query.Where(customWhere);
        }

        query = query.Where(WorkItemListFilterExtensions.ToExpression(filter, _dateTimeProvider));

        // The fallback ordering keeps Skip/Take paging deterministic.
        if (sorters is null || sorters.Length == 0)
        {
            query = query.OrderByDescending(x => x.Id);
        }
        else
        {
            // The sorters are turned into a dynamic ordering string, with each field name passed
            // through MapSortingField first.
            var ordering = sorters.ToOrdering(MapSortingField);
            query = query.OrderBy(ordering);
        }

        return query;
    }
    
    private string? MapSortingField(string field)
    {
        var map = new Dictionary<string, string>
        {
            { "workDefinition", nameof(WorkItemCustomQueryResultItem.WorkDefinitionName) },
            { "queue", nameof(WorkItemCustomQueryResultItem.DataQueueName) },
            { "agent", nameof(WorkItemCustomQueryResultItem.AgentName) },
            { "userLaunch", nameof(WorkItemCustomQueryResultItem.UserLaunchName) },
        };

        // For example "queue" becomes "DataQueueName"; empty or unknown names pass through
        // unchanged and must already match a property of WorkItemCustomQueryResultItem for the
        // ordering to work.
        if (string.IsNullOrEmpty(field) || !map.ContainsKey(field)) return field;
        return map[field];
    }

}
