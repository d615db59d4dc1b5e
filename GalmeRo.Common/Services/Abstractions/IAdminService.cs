/*
 * Works on admin users the caller passes in. ListAsync filters, sorts and pages them using the
 * roles given per user in rolesOfUsers, and GetById picks one by its string id.
 */
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.UserAuth;
using GalmeRo.Common.ViewModels;
using GalmeRo.Common.ViewModels.Lists;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GalmeRo.Common.Services.Abstractions;

public interface IAdminService
{
    Task<ListItemsResult<AdminListItem>> ListAsync(
        AdminListFilter filter,
        List<MasterAppUser> items,
        Dictionary<string, IList<string>> rolesOfUsers,
        ListSortingModel[] sorters,
        int skip,
        int take);

    AdminListItem GetById(List<MasterAppUser> items, string id);
}
