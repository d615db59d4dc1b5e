/*
 * Returns a work definition's parameters, looked up by its long id, as a ListItemsResult.
 */
using GalmeRo.BusinessLogic.Abstractions.Models.WorkParameters;
using GalmeRo.Common.ViewModels.Lists;

namespace GalmeRo.BusinessLogic.Abstractions.Services
{
    public interface IWorkParameterListService
    {
        Task<ListItemsResult<WorkItemParameter>> ListByIdAsync(long workDefinitionId);
    }
}
