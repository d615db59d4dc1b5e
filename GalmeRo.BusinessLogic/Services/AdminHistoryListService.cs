/*
 * Reads, writes and deletes admin history rows for one user in the master database. ListAsync and
 * StreamAsync first look up the user's name by filter.UserId. They then filter and order
 * AdminHistory rows through the shared BuildQuery. Each row is paired with that name in an
 * AdminHistoryListItem. AddHistory and DeleteHistory write inside transactions that commit within
 * their callbacks.
 */
using System.Linq.Dynamic.Core;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Master.Common;
using Microsoft.EntityFrameworkCore;
using GalmeRo.BusinessLogic.Specifications;
using GalmeRo.BusinessLogic.Specifications.AdminHistories;
using GalmeRo.Common;
using GalmeRo.Common.Filters;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Services.Abstractions;
using GalmeRo.Common.UserAuth;
using GalmeRo.Common.ViewModels;
using GalmeRo.Common.ViewModels.Lists;
using Quartz.Util;

namespace GalmeRo.BusinessLogic.Services;

public sealed class AdminHistoryListService : IAdminHistoryListService
{
    private readonly IMasterDatabaseFactory _databaseFactory;
    private readonly IDateTimeProvider _dateTimeProvider;

    public AdminHistoryListService(
        IMasterDatabaseFactory databaseFactory,
        IDateTimeProvider dateTimeProvider)
    {
        _databaseFactory = databaseFactory;
        _dateTimeProvider = dateTimeProvider;
    }

    public async Task<ListItemsResult<AdminHistoryListItem>> ListAsync(
        AdminHistoryListFilter filter,
        ListSortingModel[] sorters,
        int skip,
        int take)
    { 
        // The name is fetched in its own query before the history query runs. If no user matches,
        // userName stays null and every item gets a null name.
        var userInfo = await _databaseFactory.QuerySingleAsync<AspUserViewModel>(async query =>
            await query.SingleOrDefaultAsync(p => p.UserId == filter.UserId));
        
        var userName = userInfo?.UserName;
        
        return await _databaseFactory.QueryAsync<AdminHistory, ListItemsResult<AdminHistoryListItem>>(
            async adminHistories =>
            {
                var query = BuildQuery(filter, sorters, adminHistories);

                // The count runs on the filtered query before Skip and Take, so total is the full
                // number of matches. For example, 35 matches with skip 20 and take 10 return 10
                // items and total 35.
                var total = await query.CountAsync();

                var items = await query
                    .Skip(skip)
                    .Take(take)
                    .Select(p => new AdminHistoryListItem(p, userName))
                    .ToListAsync();

                return new ListItemsResult<AdminHistoryListItem>(items, total);
            });
    }
    
    public async IAsyncEnumerable<AdminHistoryListItem> StreamAsync(AdminHistoryListFilter filter, ListSortingModel[] sorters)
    {
        var userInfo = await _databaseFactory.QuerySingleAsync<AspUserViewModel>(async query =>
            await query.SingleOrDefaultAsync(p => p.UserId == filter.UserId));
        
        var userName = userInfo?.UserName;

        // Items are yielded one by one as the database stream produces them. No paging applies
        // here, so every matching row is returned.
        await foreach (var item in _databaseFactory.StreamQueryAsync<AdminHistory, AdminHistoryListItem>(query =>
                       {
                           var adminHistoryEntitiesQuery = BuildQuery(
                               filter,
                               sorters,
                               query);

                           return adminHistoryEntitiesQuery
                               .Select(x => new AdminHistoryListItem(x, userName))
                               .AsAsyncEnumerable();
                       }))
        {
            yield return item;
        }
    }
    
    /// <summary>
    /// Turns client sort keys into AdminHistoryListItem property names. Null, empty or unknown keys
    /// pass through unchanged: "actionTime" becomes "ActionTime", while "Id" stays "Id". Lookups
    /// are case-sensitive, and the map is rebuilt on every call.
    /// </summary>
    private string? MapSortingField(string? field)
    {
        Dictionary<string, string> sortingMap = new()
        {
            { "name", nameof(AdminHistoryListItem.Name) },
            { "status", nameof(AdminHistoryListItem.Status) },
            { "actionTime", nameof(AdminHistoryListItem.ActionTime) },
            { "comment", nameof(AdminHistoryListItem.Comment) }
        };

        if (string.IsNullOrEmpty(field) ||
            !sortingMap.TryGetValue(field, out var mappedField))
        {
            return field;
        }

        return mappedField;
    }
    
     /// <summary>
     /// item.Id must be a Guid string, or Guid.Parse throws inside the transaction and nothing is
     /// inserted.
     /// </summary>
     public async Task AddHistory(MasterAppUser item, string comment, bool status)
    {
        await _databaseFactory.RunInTransactionAsync(async x =>
        {
            x.Insert(new AdminHistory
            {
                UserId = Guid.Parse(item.Id),
                ActionTime = _dateTimeProvider.Now,
                Status = status,
                Comment = comment
            });
            
            await x.CommitAsync();
        });
    }

    public async Task DeleteHistory(string id)
    {
        // All of the user's rows are loaded first, then removed in a separate transaction. id must
        // parse as a Guid.
        var userHistories = await _databaseFactory.QueryAsync<AdminHistory>(async histories =>
        {
            return await histories.Where(x => x.UserId == Guid.Parse(id)).ToListAsync();
        });

        await _databaseFactory.RunInTransactionAsync(async database =>
        {
            database.RemoveRange((ICollection<AdminHistory>)userHistories);
            await database.CommitAsync();
        });
    }

    private IQueryable<AdminHistory> BuildQuery(AdminHistoryListFilter filter, ListSortingModel[] sorters, IQueryable<AdminHistory> query)
    {
        // This compares each row's UserId, as a string, with filter.UserId, so both must use the
        // same text form.
        query = query.Where(x => x.UserId.ToString() == filter.UserId);
        
        // Two filters stack: a dynamic LINQ text filter, skipped when its string is empty, and an
        // expression filter. Both take the time zone offset from RuntimeContext.
        var filterString = AdminHistoryListExpressionTextBuilder.GetCustomFilterString(filter, _dateTimeProvider, RuntimeContext.TimeZoneOffset);
        if (!string.IsNullOrEmpty(filterString))
        {
            query = query.Where(filterString);
        }
        
        query = query.Where(filter.ToExpression(_dateTimeProvider, RuntimeContext.TimeZoneOffset)!);

        // With no sorters, ordering by Id keeps Skip and Take pages stable. Otherwise ToOrdering
        // builds the ordering using MapSortingField.
        if (sorters == null || sorters.Length == 0)
        {
            query = query.OrderBy(x => x.Id);
        }
        else
        {
            query = query.OrderBy(sorters.ToOrdering(MapSortingField));
        }

        return query;
    }
}
