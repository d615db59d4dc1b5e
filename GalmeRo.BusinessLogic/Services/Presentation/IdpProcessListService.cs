/*
 * Builds paged and streamed lists of IDP processes from a custom query. ListAsync and StreamAsync
 * each hand a callback to the database factory, and both callbacks share BuildQuery, so filters
 * and ordering are identical whichever is used. BuildQuery applies a text filter, then an
 * expression filter, then an ordering. Sort field names from the client pass through
 * MapSortingField before ordering.
 */
using Master.Common;
using Microsoft.EntityFrameworkCore;
using System.Runtime.CompilerServices;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Specifications;
using GalmeRo.BusinessLogic.Specifications.IdpProcesses;
using GalmeRo.Common.Extensions;
using GalmeRo.Common.Filters;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Infrastructure.CustomQueries;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.ViewModels.Lists;

namespace GalmeRo.BusinessLogic.Services.Presentation;

public class IdpProcessListService(IMasterDatabaseFactory databaseFactory, global::Master.Common.IDateTimeProvider dateTimeProvider) : IIdpProcessListService
{
    private readonly IMasterDatabaseFactory _databaseFactory = databaseFactory;
    private readonly global::Master.Common.IDateTimeProvider _dateTimeProvider = dateTimeProvider;

    /// <summary>
    /// The total is counted on the filtered query before Skip/Take, so it reflects every match
    /// rather than the page size. For example, with 57 matches, skip 20 and take 10, total is 57
    /// and the items are matches 21 to 30 in sort order. Rows are loaded first and wrapped in
    /// IdpProcessListItem afterwards.
    /// </summary>
    public async Task<ListItemsResult<IdpProcessListItem>> ListAsync(IdpProcessListFilter filter, ListSortingModel[] sorters, int skip, int take)
    {
        return await _databaseFactory.RunCustomQueryAsync<IdpProcessCustomQueryResultItem, ListItemsResult<IdpProcessListItem>>
        (async queryProvider =>
        {
            var query = BuildQuery(filter, sorters, queryProvider);
            int totalCount = await query.CountAsync();

            return new ListItemsResult<IdpProcessListItem>(
                items: (await query.Skip(skip).Take(take).ToListAsync()).Select(x => new IdpProcessListItem(x)).ToList(),
                total: totalCount);

        }, customUser: null);
    }

    /// <summary>
    /// Returns a lazy sequence with no paging, so callers must enumerate it to run the query; it
    /// shares BuildQuery with ListAsync.
    /// </summary>
    public IAsyncEnumerable<IdpProcessListItem> StreamAsync(IdpProcessListFilter filter, ListSortingModel[] sorters)
    {
        return _databaseFactory.StreamCustomQueryAsync<IdpProcessCustomQueryResultItem, IdpProcessListItem>(
            queryProvider =>
            {
                var query = BuildQuery(filter, sorters, queryProvider);
                return query.Select(x => new IdpProcessListItem(x)).AsAsyncEnumerable();
            }, null);
    }

    private IQueryable<IdpProcessCustomQueryResultItem> BuildQuery(IdpProcessListFilter filter, ListSortingModel[] sorters, ICustomDataQueryProvider<IdpProcessCustomQueryResultItem> queryProvider)
    {
        var query = queryProvider.Query();

        // The text filter is derived from the filter using the date-time provider and the runtime
        // time-zone offset, and an empty result adds no condition.
        var filterText = filter.GetCustomFilterString(_dateTimeProvider, RuntimeContext.TimeZoneOffset);
        if (!string.IsNullOrEmpty(filterText))
            query = query.Where(filterText);

        query = query.Where(filter.ToExpression());

        // Falling back to Id gives a stable order, so Skip/Take pages stay consistent across calls
        // when no sorter is given.
        if (sorters == null || sorters.Length == 0)
            query = query.OrderBy(x => x.Id);
        else
            query = query.OrderBy(sorters.ToOrdering(MapSortingField));

        return query;
    }

    /// <summary>
    /// Translates client sort names into result-item property names, for example "totalFilesCount"
    /// to "TotalFilesCount"; names not in the table, such as "id", pass through unchanged. The
    /// dictionary is rebuilt on every call.
    /// </summary>
    private string MapSortingField(string field)
    {
        var mappings = new Dictionary<string, string>
        {
            { "name", nameof(IdpProcessCustomQueryResultItem.Name) },
            { "totalFilesCount", nameof(IdpProcessCustomQueryResultItem.TotalFilesCount) },
            { "newFilesCount", nameof(IdpProcessCustomQueryResultItem.NewFilesCount) },
            { "filesInWorkCount", nameof(IdpProcessCustomQueryResultItem.FilesInWorkCount) },
            { "filesCompletedCount", nameof(IdpProcessCustomQueryResultItem.FilesCompletedCount) },
            { "filesErrorCount", nameof(IdpProcessCustomQueryResultItem.FilesErrorCount) },
            { "status", nameof(IdpProcessCustomQueryResultItem.Status) }
        };

        return mappings.TryGetValue(field, out var legacyField) ? legacyField : field;
    }
}
