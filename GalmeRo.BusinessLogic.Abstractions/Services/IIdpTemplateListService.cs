/*
 * Declares a paged list and an unpaged stream of Idp template list items, both using the same
 * filter and sorters.
 */
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.ViewModels.Lists;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GalmeRo.BusinessLogic.Abstractions.Services
{
    public interface IIdpTemplateListService
    {
        /// <summary>
        /// Skip and take bound the page; the stream below has no paging.
        /// </summary>
        Task<ListItemsResult<IdpTemplateListItem>> ListAsync(IdpTemplateListFilter filter,
            ListSortingModel[] sorters,
            int skip,
            int take);
        IAsyncEnumerable<IdpTemplateListItem> StreamAsync(IdpTemplateListFilter filter, ListSortingModel[] sorters);
    }
}
