/*
 * Serves the work item log list, either as one page with a total count or as a full async stream,
 * from a custom query source. Both entry points share BuildQueryAsync, which applies access-group
 * restrictions for non-admin users, then a dynamic filter string, then the filter's typed
 * expression, then ordering. Client sort field names are mapped onto result item property names
 * before ordering is built.
 */
using System.Linq.Dynamic.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Master.Common;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;
using GalmeRo.BusinessLogic.Specifications;
using GalmeRo.BusinessLogic.Specifications.Tasks;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Exceptions;
using GalmeRo.Common.Filters;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.Identity;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Infrastructure.CustomQueries;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Services.Abstractions;
using GalmeRo.Common.ViewModels.Lists;

namespace GalmeRo.BusinessLogic.Services;

public sealed class WorkItemLogListService : IWorkItemLogListService
{
    private readonly IMasterDatabaseFactory _masterDatabase;
    private readonly IDateTimeProvider _dateTimeProvider;
    private readonly IMasterUser _currentUser;

    public WorkItemLogListService(IMasterDatabaseFactory masterDatabase, IDateTimeProvider dateTimeProvider, IMasterUser currentUser)
    {
        _masterDatabase = masterDatabase;
        _dateTimeProvider = dateTimeProvider;
        _currentUser = currentUser;
    }

    public async Task<ListItemsResult<WorkItemLogListItem>> ListAsync(WorkItemLogListFilter filter, ListSortingModel[] sorters,
        int skip, int take)
    {
        return await _masterDatabase.RunCustomQueryAsync<WorkItemLogCustomQueryResultItem,
            ListItemsResult<WorkItemLogListItem>>(
            async queryProvider =>
            {
                var query = await BuildQueryAsync(filter, sorters, queryProvider);
                // Counted before Skip and Take, so totalCount reflects every matching row, not
                // just the returned page.
                var totalCount = await query.CountAsync();

                return new ListItemsResult<WorkItemLogListItem>(
                    (await query.Skip(skip).Take(take).ToListAsync()).Select(x => new WorkItemLogListItem(x)).ToList(),
                    totalCount);
            });
    }

    public IAsyncEnumerable<WorkItemLogListItem> StreamAsync(WorkItemLogListFilter filter, ListSortingModel[] sorters)
    {
        return _masterDatabase.StreamCustomQueryAsync<WorkItemLogCustomQueryResultItem, WorkItemLogListItem>(
            async queryProvider =>
            {
                var query = await BuildQueryAsync(filter, sorters, queryProvider);
                // Rows are projected lazily as the stream is enumerated rather than loaded into a
                // list first.
                return query.Select(r => new WorkItemLogListItem(r)).AsAsyncEnumerable();
            });
    }

    private async Task<IQueryable<WorkItemLogCustomQueryResultItem>> BuildQueryAsync(WorkItemLogListFilter filter,
        ListSortingModel[] sorters, ICustomDataQueryProvider<WorkItemLogCustomQueryResultItem> queryProvider)
    {
        var query = queryProvider.Query();

        // Admins skip this step and see all logs regardless of access group.
        if (!_currentUser.IsAdmin)
        {
            var accessGroupIds = await _currentUser.GetAccessGroupIdsAsync(PermissionEnum.WorkItemLogRead);

            // Logs with no access group are visible to everyone; others only when their group
            // grants the user WorkItemLogRead.
            query = query.Where(w => w.AccessGroupId == null
                                     || w.AccessGroupId != null && accessGroupIds.Contains(w.AccessGroupId.Value));
        }

        // The returned text is applied through the string-based Where of System.Linq.Dynamic.Core;
        // an empty or null result adds no condition.
        var customFilter = LogListExpressionTextBuilder.GetCustomFilterString(filter, _dateTimeProvider, RuntimeContext.TimeZoneOffset);

        if (!string.IsNullOrEmpty(customFilter))
            query = query.Where(customFilter);

        query = query.Where(filter.ToExpression(_dateTimeProvider, RuntimeContext.TimeZoneOffset));

        // Without sorters the newest logs come first, and Id breaks ties on equal Time so paging
        // stays stable.
        if (sorters is null or { Length: <= 0 })
            query = query
                .OrderByDescending(x => x.Time)
                .ThenByDescending(p => p.Id);
        else
            query = query.OrderBy(sorters.ToOrdering(MapSortingField));

        return query;
    }

    /// <summary>
    /// Client field names are translated to result item property names; any other name is passed
    /// through unchanged.
    /// </summary>
    private string MapSortingField(string field)
    {
        return field switch
        {
            "workDefinition" => nameof(WorkItemLogCustomQueryResultItem.WorkDefinitionName),
            "agent" => nameof(WorkItemLogCustomQueryResultItem.AgentName),
            "project" => nameof(WorkItemLogCustomQueryResultItem.ProjectName),
            _ => field
        };
    }
}
