/*
 * Lists robots under a filter and sorters. ListAsync returns a skip/take page and StreamAsync an
 * unpaged async sequence, and both take the same leading boolean; GetCountAsync returns a count.
 */
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.ViewModels;
using GalmeRo.Common.ViewModels.Lists;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GalmeRo.Common.Services.Abstractions;

public interface IRobotService
{
    Task<ListItemsResult<RobotListItem>> ListAsync(
        bool value,
        RobotListFilter filter,
        ListSortingModel[] sorters,
        int skip,
        int take);

    IAsyncEnumerable<RobotListItem> StreamAsync(
        bool value,
        RobotListFilter filter,
        ListSortingModel[] sorters);    
    
    Task<int> GetCountAsync();
}
