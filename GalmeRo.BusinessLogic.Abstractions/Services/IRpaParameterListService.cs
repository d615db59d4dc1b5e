/*
 * Declares listing and editing of RPA parameters. It offers paged and streamed lists, a read by
 * id, all keys, create, update and delete, plus lookups of the works and processes that depend on
 * a parameter.
 */
using GalmeRo.Common.Attributes;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.ViewModels.Lists;
using GalmeRo.BusinessLogic.Abstractions.Models.RpaParameters;

namespace GalmeRo.BusinessLogic.Abstractions.Services;

[MasterService]
public interface IRpaParameterListService
{
    Task<ListItemsResult<RpaParameterListItem>> ListAsync(RpaParameterListFilter filter, ListSortingModel[]? sorters, int skip,
        int take);
    
    IAsyncEnumerable<RpaParameterListItem> StreamAsync(RpaParameterListFilter filter, ListSortingModel[]? sorters);

    Task<RpaParameterModelEdit?> GetByIdAsync(long id);

    Task<string[]> GetAllKeysAsync();

    /// <summary>
    /// Creation takes a separate create model and returns the new id as a non-nullable long.
    /// </summary>
    Task<long> CreateAsync(RpaParameterModelCreate model);

    Task UpdateAsync(RpaParameterModelEdit model);

    Task DeleteAsync(long id);
    
    Task<List<DependentWork>> ListDependentWorksAsync(long parameterId);

    /// <summary>
    /// Returns dependent processes as a map from numeric id to a string.
    /// </summary>
    Task<Dictionary<long, string>> ListDependentProcessesAsync(long parameterId);
}
