/*
 * Lists access groups that match a filter and sort order. List returns one page chosen by skip and
 * take, while StreamAsync yields every match as an async sequence with no paging.
 */
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.ViewModels;
using GalmeRo.Common.ViewModels.Lists;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GalmeRo.Common.Services.Abstractions;

public interface IAccessGroupsListService
{
    Task<ListItemsResult<AccessGroupListItem>> List(
        AccessGroupListFilter filter, ListSortingModel[] sorters, int clientTimeZoneOffset, int skip, int take);

    IAsyncEnumerable<AccessGroupListItem> StreamAsync(
        AccessGroupListFilter filter, ListSortingModel[] sorters, int clientTimeZoneOffset);
}
