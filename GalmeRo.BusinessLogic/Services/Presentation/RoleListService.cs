/*
 * Builds filtered, sorted queries over MasterAppRole rows and returns them either as one page with
 * a total count or as an asynchronous stream of RolesListItem values. Both public methods run
 * inside the database factory's custom-query helpers and share BuildQuery and the same projection,
 * so paged and streamed results match in filtering and order. BuildQuery applies a text filter,
 * then the filter's own expression, then an ordering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Specifications;
using GalmeRo.BusinessLogic.Specifications.Roles;
using GalmeRo.Common.Filters;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Infrastructure.CustomQueries;
using GalmeRo.Common.UserAuth;
using GalmeRo.Common.ViewModels.Lists;

namespace GalmeRo.BusinessLogic.Services.Presentation;

public class RoleListService : IRoleListService
{
    private readonly IMasterDatabaseFactory _databaseFactory;
    private readonly global::Master.Common.IDateTimeProvider _dateTimeProvider;

    public RoleListService(IMasterDatabaseFactory databaseFactory, global::Master.Common.IDateTimeProvider dateTimeProvider)
    {
        this._databaseFactory = databaseFactory;
        this._dateTimeProvider = dateTimeProvider;
    }

    public async Task<ListItemsResult<RolesListItem>> ListAsync(RolesListFilter filter, ListSortingModel[] sorters, int skip, int take)
    {
        return await this._databaseFactory.RunCustomQueryAsync<MasterAppRole, ListItemsResult<RolesListItem>>(async queryProvider =>
        {
            var query = BuildQuery(filter, sorters, queryProvider);
            // The count runs before Skip and Take, so totalCount covers every matching row rather
            // than just the returned page.
            var totalCount = await query.CountAsync();
            var items = await query.Skip(skip).Take(take).Select(RoleListItemProjection).ToListAsync();
            return new ListItemsResult<RolesListItem>(items, totalCount);
        });
    }

    public IAsyncEnumerable<RolesListItem> StreamAsync(RolesListFilter filter, ListSortingModel[] sorters)
    {
        return this._databaseFactory.StreamCustomQueryAsync<MasterAppRole, RolesListItem>(queryProvider =>
        {
            var query = BuildQuery(filter, sorters, queryProvider);
            return query.Select(RoleListItemProjection).AsAsyncEnumerable();
        });
    }

    private IQueryable<MasterAppRole> BuildQuery(RolesListFilter filter, ListSortingModel[] sorters, ICustomDataQueryProvider<MasterAppRole> queryProvider)
    {
        var query = queryProvider.Query();

        // The text filter is applied only when it is not blank; the expression filter on the next
        // step is always applied.
        var customWhere = ExpressionTextBuilder.GetCustomFilterString(filter, this._dateTimeProvider);
        if (!string.IsNullOrWhiteSpace(customWhere))
        {
            query = query.Where(customWhere);
        }

        query = query.Where(filter.ToExpression());

        // With no sorters the query falls back to ordering by Id, so Skip and Take pages follow a
        // fixed order.
        if (sorters == null || sorters.Length == 0)
        {
            query = query.OrderBy(x => x.Id);
        }
        else
        {
            var ordering = sorters.ToOrdering(MapSortingField);
            query = query.OrderBy(ordering);
        }

        return query;
    }

    /// <summary>
    /// Kept as an expression tree so Entity Framework can translate it into the query; null names
    /// become empty strings.
    /// </summary>
    private static readonly Expression<Func<MasterAppRole, RolesListItem>> RoleListItemProjection = role => new RolesListItem
    {
        Id = role.Id,
        Name = role.Name ?? string.Empty,
        NormalizedName = role.NormalizedName ?? string.Empty
    };

    private string? MapSortingField(string? field)
    {
        var map = new Dictionary<string, string>
        {
            ["name"] = "Name",
            ["normalizedName"] = "NormalizedName"
        };

        // For example, "name" maps to "Name", an unmapped "createdAt" is returned unchanged, and
        // null stays null.
        return string.IsNullOrEmpty(field) || !map.TryGetValue(field!, out var mapped) ? field : mapped;
    }
}
