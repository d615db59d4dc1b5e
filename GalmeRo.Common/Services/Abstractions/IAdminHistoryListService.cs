/*
 * Reads and writes the admin history. ListAsync returns a skip/take page and StreamAsync an
 * unpaged async sequence of the same filtered, sorted items.
 */
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.UserAuth;
using GalmeRo.Common.ViewModels;
using GalmeRo.Common.ViewModels.Lists;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GalmeRo.Common.Services.Abstractions;

public interface IAdminHistoryListService
{
    Task<ListItemsResult<AdminHistoryListItem>> ListAsync(
        AdminHistoryListFilter filter,
        ListSortingModel[] sorters,
        int skip,
        int take);

    IAsyncEnumerable<AdminHistoryListItem> StreamAsync(
        AdminHistoryListFilter filter,
        ListSortingModel[] sorters);

    /// <summary>
    /// Records an entry for a user with a comment and a boolean status.
    /// </summary>
    Task AddHistory(MasterAppUser item, string comment, bool status);

    Task DeleteHistory(string id);
}
