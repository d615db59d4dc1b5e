/*
 * Declares paged and streamed listing of license utilization items, plus a lookup of a
 * RobotLicense by string uid.
 */
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.ViewModels;
using GalmeRo.Common.ViewModels.Lists;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GalmeRo.BusinessLogic.Abstractions.Services
{
    public interface ILicenseUtilizationListService
    {
        /// <summary>
        /// Besides the filter, sorters and paging, takes the client's time zone offset as an int,
        /// placed before skip and take.
        /// </summary>
        Task<ListItemsResult<LicenseUtilizationListItem>> ListAsync(LicenseUtilizationListFilter filter,
            ListSortingModel[] sorters,
            int clientTimeZoneOffset,
            int skip,
            int take);

        /// <summary>
        /// The stream takes the same offset, filter and sorters as ListAsync but no paging.
        /// </summary>
        IAsyncEnumerable<LicenseUtilizationListItem> StreamAsync(LicenseUtilizationListFilter filter,
            ListSortingModel[] sorters, int clientTimeZoneOffset);
        
        Task<RobotLicense> GetLicenseByUid(string licenseUid);
    }
}
