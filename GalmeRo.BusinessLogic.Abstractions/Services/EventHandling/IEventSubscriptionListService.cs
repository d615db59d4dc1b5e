/*
 * Declares two ways to list event subscriptions, as a paged result or as an async stream, plus a
 * call that marks one subscription active or inactive.
 */
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.ViewModels.Lists;

namespace GalmeRo.BusinessLogic.Abstractions.Services.EventHandling;

public interface IEventSubscriptionListService
{
    Task<ListItemsResult<EventSubscriptionListItem>>    ListAsync(EventSubscriptionListFilter filter,   ListSortingModel[] sorters,     int skip, int take, CancellationToken cancellationToken = default);
    /// <summary>
    /// Unlike ListAsync, StreamAsync has no skip, take or cancellation token parameters.
    /// </summary>
    IAsyncEnumerable<EventSubscriptionListItem>         StreamAsync(EventSubscriptionListFilter filter, ListSortingModel[] sorters);
    Task                                                SetStatusAsync(long subscriptionId, bool isActive, CancellationToken cancellationToken = default);
}
