/*
 * Builds paged and streamed lists of IDP templates, loading each template's access group alongside
 * it. ListAsync and StreamAsync both pass the same include and a callback to the database factory,
 * and both callbacks use BuildQuery for filtering and ordering. Client sort names are translated
 * by MapSortingField.
 */
using Master.Common;
using Microsoft.EntityFrameworkCore;
using System.Runtime.CompilerServices;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Specifications;
using GalmeRo.BusinessLogic.Specifications.IdpTemplates;
using GalmeRo.Common.Extensions;
using GalmeRo.Common.Filters;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Idp.Entities;
using GalmeRo.Common.ViewModels.Lists;

namespace GalmeRo.BusinessLogic.Services.Presentation;

public class IdpTemplateListService(IMasterDatabaseFactory databaseFactory, global::Master.Common.IDateTimeProvider dateTimeProvider) : IIdpTemplateListService
{
    private readonly IMasterDatabaseFactory _databaseFactory = databaseFactory;
    private readonly global::Master.Common.IDateTimeProvider _dateTimeProvider = dateTimeProvider;

    /// <summary>
    /// Static and shared by both listing methods, so paged and streamed results carry the same
    /// AccessGroup data that IdpTemplateListItem can read.
    /// </summary>
    private static readonly QueryInclude<IdpTemplate> _include = QueryInclude<IdpTemplate>.Define(x => x.Include(i => i.AccessGroup));

    /// <summary>
    /// The count runs on the filtered query before paging, so total covers all matches while items
    /// holds at most take rows starting after skip.
    /// </summary>
    public async Task<ListItemsResult<IdpTemplateListItem>> ListAsync(IdpTemplateListFilter filter, ListSortingModel[] sorters, int skip, int take)
    {
        return await _databaseFactory.QueryAsync<IdpTemplate, ListItemsResult<IdpTemplateListItem>>
        (async query =>
        {
            query = BuildQuery(filter, sorters, query);
            int totalCount = await query.CountAsync();

            return new ListItemsResult<IdpTemplateListItem>(
                items: (await query.Skip(skip).Take(take).ToListAsync()).Select(x => new IdpTemplateListItem(x)).ToList(),
                total: totalCount);

        }, _include);
    }

    public IAsyncEnumerable<IdpTemplateListItem> StreamAsync(IdpTemplateListFilter filter, ListSortingModel[] sorters)
    {
        return _databaseFactory.StreamQueryAsync<IdpTemplate, IdpTemplateListItem>(
            query =>
            {
                query = BuildQuery(filter, sorters, query);
                return query.Select(x => new IdpTemplateListItem(x)).AsAsyncEnumerable();
            }, _include);
    }

    private IQueryable<IdpTemplate> BuildQuery(IdpTemplateListFilter filter, ListSortingModel[] sorters, IQueryable<IdpTemplate> query)
    {
        // Any text filter is computed here, before the access group update below, so it does not
        // reflect that update.
        var filterText = filter.GetCustomFilterString(_dateTimeProvider, RuntimeContext.TimeZoneOffset);
        if (!string.IsNullOrEmpty(filterText))
            query = query.Where(filterText);

        // This must run before ToExpression so that whatever it changes in the filter is present
        // when the expression filter is built.
        filter.UpdateAccessGroupFastFilterFromGlobalFilter();

        query = query.Where(filter.ToExpression());

        if (sorters == null || sorters.Length == 0)
            query = query.OrderBy(x => x.Id);
        else
            query = query.OrderBy(sorters.ToOrdering(MapSortingField));

        return query;
    }

    /// <summary>
    /// Maps client sort names to IdpTemplate properties, such as "accessGroup" to the AccessGroup
    /// navigation; unknown names are returned as given.
    /// </summary>
    private string MapSortingField(string field)
    {
        var mappings = new Dictionary<string, string>
        {
            { "name", nameof(IdpTemplate.Name) },
            { "description", nameof(IdpTemplate.Description) },
            { "accessGroup", nameof(IdpTemplate.AccessGroup) }
        };

        return mappings.TryGetValue(field, out var legacyField) ? legacyField : field;
    }
}
