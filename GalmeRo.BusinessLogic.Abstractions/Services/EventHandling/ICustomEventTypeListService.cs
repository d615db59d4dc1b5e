/*
 * Declares a paged, sortable listing of event types. A filter, sorters, skip and take go in, and a
 * ListItemsResult of EventTypeListItem comes back; cancellation is optional.
 */
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.ViewModels.Lists;

namespace GalmeRo.BusinessLogic.Abstractions.Services.EventHandling;

public interface ICustomEventTypeListService
{
    Task<ListItemsResult<EventTypeListItem>> ListAsync(EventTypeListFilter filter, ListSortingModel[] sorters, int skip, int take, CancellationToken cancellationToken = default);
}
