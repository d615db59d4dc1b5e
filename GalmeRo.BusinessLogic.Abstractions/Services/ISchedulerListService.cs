/*
 * Declares scheduler management: a paged list, a read by id, an unfiltered or
 * access-group-filtered fetch of entities, a status toggle, and create, update and delete.
 */
using GalmeRo.BusinessLogic.Abstractions.Models.Schedulers;
using GalmeRo.Common.Attributes;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.ViewModels.Lists;

namespace GalmeRo.BusinessLogic.Abstractions.Services;

[MasterService]
public interface ISchedulerListService
{
    Task<ListItemsResult<SchedulerListItem>> ListAsync(SchedulerListFilter filter, ListSortingModel[]? sorters, int skip, int take);

    Task<SchedulerModelEdit?> GetByIdAsync(long id);

    /// <summary>
    /// Passing no access group name leaves the null default.
    /// </summary>
    Task<IEnumerable<Scheduler>> GetAllAsync(string? accessGroupName = null);

    /// <summary>
    /// Returns the edited model, nullable, after setting the active flag.
    /// </summary>
    Task<SchedulerModelEdit?> UpdateSchedulerStatusAsync(long id, bool isActive);

    Task<long> CreateAsync(SchedulerModelCreate model);

    Task<long> UpdateAsync(SchedulerModelEdit model);

    Task DeleteAsync(long id);
}
