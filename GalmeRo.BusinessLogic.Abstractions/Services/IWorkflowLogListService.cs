/*
 * Declares workflow log listing in two shapes. ListAsync is paged by skip and take, while
 * StreamAsync yields items as an async sequence without paging. Neither takes a cancellation
 * token.
 */
using GalmeRo.Common.Filters.Models.Filters.Workflows;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.ViewModels.Lists;

namespace GalmeRo.BusinessLogic.Abstractions.Services;

public interface IWorkflowLogListService
{
    Task<ListItemsResult<WorkflowLogListItem>>      ListAsync(WorkflowLogListFilter filter,    ListSortingModel[] sorters,    int skip, int take);
    IAsyncEnumerable<WorkflowLogListItem>           StreamAsync(WorkflowLogListFilter filter,  ListSortingModel[] sorters);
}
