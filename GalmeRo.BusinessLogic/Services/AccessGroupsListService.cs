/*
 * Lists access groups either as a page with a total count or as a stream, both built on one shared
 * query. Each public method passes a callback to the database factory, which supplies the query
 * provider. BuildQuery applies a dynamic-LINQ filter string derived from the filter and the client
 * time-zone offset, then the filter's own expression, then an ordering. List pages the query and
 * counts it, while StreamAsync projects every matching row without paging.
 */
using System.Linq.Dynamic.Core;
using System.Linq.Expressions;
using Master.Common;
using Microsoft.EntityFrameworkCore;
using GalmeRo.BusinessLogic.Specifications;
using GalmeRo.BusinessLogic.Specifications.Groups;
using GalmeRo.Common.Filters;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.Identity;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Infrastructure.CustomQueries;
using GalmeRo.Common.Models;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Services.Abstractions;
using GalmeRo.Common.ViewModels;
using GalmeRo.Common.ViewModels.Lists;

namespace GalmeRo.BusinessLogic.Services;

public sealed class AccessGroupsListService : IAccessGroupsListService
{
    private readonly IMasterDatabaseFactory _databaseFactory;
    private readonly IDateTimeProvider _dateTimeProvider;

    public AccessGroupsListService(IMasterDatabaseFactory databaseFactory, IDateTimeProvider dateTimeProvider)
    {
        _databaseFactory = databaseFactory;
        _dateTimeProvider = dateTimeProvider;
    }

    public async Task<ListItemsResult<AccessGroupListItem>> List(AccessGroupListFilter filter, ListSortingModel[] sorters,
        int clientTimeZoneOffset, int skip, int take)
    {
        return await _databaseFactory.RunCustomQueryAsync<AccessGroupCustomQueryResultItem,
            ListItemsResult<AccessGroupListItem>>(
            async queryProvider =>
            {
                IQueryable<AccessGroupCustomQueryResultItem> groupsList =
                    BuildQuery(filter, sorters, queryProvider, clientTimeZoneOffset);

                // Paging relies on the ordering set in BuildQuery, so consecutive pages do not
                // overlap or skip rows.
                var records = await groupsList.Skip(skip).Take(take).ToListAsync();

                // The count runs on the unpaged query, so the total covers all matches: with skip
                // 20, take 10 and 57 matches, the result holds 10 items and a total of 57.
                ListItemsResult<AccessGroupListItem> result = new(records.Select(x => new AccessGroupListItem(x))
                    .ToList(), await groupsList.CountAsync());
                return result;
            });
    }

    public IAsyncEnumerable<AccessGroupListItem> StreamAsync(AccessGroupListFilter filter,
        ListSortingModel[]? sorters,
        int clientTimeZoneOffset)
    {
        return _databaseFactory.StreamCustomQueryAsync<AccessGroupCustomQueryResultItem,
            AccessGroupListItem>(
            queryProvider =>
            {
                IQueryable<AccessGroupCustomQueryResultItem> groupsList =
                    BuildQuery(filter, sorters, queryProvider, clientTimeZoneOffset);

                // No Skip or Take is applied here, so every matching row is streamed in
                // BuildQuery's order.
                var records = groupsList.Select(x => new AccessGroupListItem(x));
                return records.AsAsyncEnumerable();
            });
    }

    private IQueryable<AccessGroupCustomQueryResultItem> BuildQuery(AccessGroupListFilter filter,
        ListSortingModel[]? sorters,
        ICustomDataQueryProvider<AccessGroupCustomQueryResultItem> queryProvider,
        int clientTimeZoneOffset)
    {
        IQueryable<AccessGroupCustomQueryResultItem> groupsList = queryProvider.Query();

        // A null or empty string means no text filter, and the step is skipped.
        string? customFilterText = AccessGroupListExpressionTextBuilder.GetCustomFilterString(filter, clientTimeZoneOffset);

        if (!string.IsNullOrEmpty(customFilterText))
        {
            groupsList = groupsList.Where(customFilterText);
        }

        // Successive Where calls combine, so a row must pass both the text filter and this
        // expression.
        groupsList = groupsList.Where(filter.ToExpression());

        // With no sorters, ordering falls back to Id so that paging still has a deterministic
        // order.
        if (sorters == null || sorters.Length == 0)
        {
            // Default sorting
            groupsList = groupsList.OrderBy(x => x.Id);
        }
        else
        {
            // Each sorter's field name passes through MapSortingField before it is used as a
            // property name.
            groupsList = groupsList.OrderBy(sorters.ToOrdering(MapSortingField));
        }

        return groupsList;
    }

    private string MapSortingField(string field)
    {
        Dictionary<string, string> fieldExpressionDictionary = new()
        {
            { "name", "Name" },
            { "description", "Description" }
        };

        // The empty check keeps a null field from reaching TryGetValue, which throws on a null
        // key. Lookup is case-sensitive, so "Name" passes through unchanged, and unknown fields
        // are returned as given.
        return !string.IsNullOrEmpty(field) && fieldExpressionDictionary.TryGetValue(field, out string? fieldExpression)
            ? fieldExpression
            : field;
    }
}
