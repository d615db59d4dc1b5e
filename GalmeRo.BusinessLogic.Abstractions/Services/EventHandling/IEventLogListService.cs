/*
 * Declares a paged, sortable listing of event log entries. A filter, sorters, skip and take go in,
 * and a ListItemsResult of EventLogListItem comes back; cancellation is optional.
 */
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.ViewModels.Lists;

namespace GalmeRo.BusinessLogic.Abstractions.Services.EventHandling;

public interface IEventLogListService
{
    Task<ListItemsResult<EventLogListItem>> ListAsync(EventLogListFilter filter, ListSortingModel[] sorters, int skip, int take, CancellationToken cancellationToken = default);
}
