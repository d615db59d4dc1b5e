/*
 * Reads user groups for list views. A paged ListAsync and an unpaged StreamAsync take the same
 * filter, sorters and client time zone offset. The service also fetches a group by id and sets a
 * group's participants.
 */
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.ViewModels.Lists;

namespace GalmeRo.BusinessLogic.Abstractions.Services
{
    public interface IUserGroupsFacadeListService
    {
        /// <summary>
        /// skip and take select one page, and the ListItemsResult wraps that page.
        /// </summary>
        Task<ListItemsResult<UserGroupFacadesListItem>> ListAsync(UserGroupsFacadeListFilter filter,
                                                              ListSortingModel[] sorters,
                                                              int clientTimeZoneOffset,
                                                              int skip,
                                                              int take,
                                                              CancellationToken cancellationToken);

        /// <summary>
        /// Uses the same filter, sorters and offset as ListAsync but yields items as an async
        /// stream, with no skip, take or cancellation token.
        /// </summary>
        IAsyncEnumerable<UserGroupFacadesListItem> StreamAsync(UserGroupsFacadeListFilter filter,
                                                    ListSortingModel[] sorters,
                                                    int clientTimeZoneOffset);

        Task<UserGroup?> GetByIdAsync(long id, CancellationToken cancellationToken);
        /// <summary>
        /// The group is identified by its long id, and the participants by a list of Guid user ids.
        /// </summary>
        Task UpdateUserGroupParticipants(long groupId, List<Guid> userIds, CancellationToken cancellationToken);
    }
}
