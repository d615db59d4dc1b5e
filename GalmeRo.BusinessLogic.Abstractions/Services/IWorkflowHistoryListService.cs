/*
 * Declares workflow history listing in two shapes. ListAsync is paged by skip and take, while
 * StreamAsync yields items one at a time with no paging parameters. Neither takes a cancellation
 * token.
 */
using GalmeRo.Common.Filters.Models.Filters.Workflows;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.ViewModels.Lists;

namespace GalmeRo.BusinessLogic.Abstractions.Services;

public interface IWorkflowHistoryListService
{
    Task<ListItemsResult<WorkflowHistoryListItem>>      ListAsync(WorkflowHistoryListFilter filter,    ListSortingModel[] sorters,    int skip, int take);
    IAsyncEnumerable<WorkflowHistoryListItem>           StreamAsync(WorkflowHistoryListFilter filter,  ListSortingModel[] sorters);
}
