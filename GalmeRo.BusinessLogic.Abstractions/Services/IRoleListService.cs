using GalmeRo.Common.Attributes;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.ViewModels.Lists;

namespace GalmeRo.BusinessLogic.Abstractions.Services;

/// <summary>
/// Service for retrieving listed versions of roles.
/// </summary>
[MasterService]
public interface IRoleListService
{
    /// <summary>
    /// Initiates the listing operation for roles.
    /// </summary>
    /// <param name="filter">The filter to be applied.</param>
    /// <param name="sorters">The sorters to be applied.</param>
    /// <param name="skip">Number of skipped entries.</param>
    /// <param name="take">Number of taken entries.</param>
    Task<ListItemsResult<RolesListItem>> ListAsync(RolesListFilter filter, ListSortingModel[]? sorters, int skip, int take);

    /// <summary>
    /// Initiates the listing operation for roles without applying pagination.
    /// </summary>
    /// <param name="filter">The filter to be applied.</param>
    /// <param name="sorters">The sorters to be applied.</param>
    IAsyncEnumerable<RolesListItem> StreamAsync(RolesListFilter filter, ListSortingModel[]? sorters);
}
