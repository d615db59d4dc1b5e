using GalmeRo.BusinessLogic.Abstractions.Models.ScheduleTypes;
using GalmeRo.Common.Attributes;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.ViewModels.Lists;

namespace GalmeRo.BusinessLogic.Abstractions.Services;

/// <summary>
/// Manages schedule definitions, which can be looked up by id, by name, or by Single or Repeated
/// mode.
/// </summary>
[MasterService]
public interface IScheduleTypeService
{
    /// <summary>
    /// Lists schedule definitions with the requested paging and sorting.
    /// </summary>
    /// <param name="filter">Filter data.</param>
    /// <param name="sorters">Array of sorting instructions.</param>
    /// <param name="skip">Pagination skip value.</param>
    /// <param name="take">Pagination take value.</param>
    /// <returns>List of available schedule types.</returns>
    /// <param name="locale">The requested locale.</param>
    Task<ListItemsResult<ScheduleDefinitionListItem>> ListAsync(ScheduleDefinitionListFilter filter, ListSortingModel[]? sorters, int skip, int take, string locale);

    /// <summary>
    /// Gets a schedule definition filtered by specified id.
    /// </summary>
    /// <param name="id">Filter by id.</param>
    /// <returns>Schedule definition by id.</returns>
    Task<ScheduleDefinitionModelEdit?> GetByIdAsync(long id);
    
    /// <summary>
    /// Finds the schedule definition by its name.
    /// </summary>
    /// <param name="name">Schedule definition name.</param>
    /// <returns>Schedule definition with requested name or null if not found.</returns>
    Task<ScheduleDefinition?> FindByNameAsync(string name);
    
    /// <summary>
    /// Checks if the schedule definition with the specified id exists.
    /// </summary>
    /// <param name="id">Schedule definition id.</param>
    /// <returns>Exists or not.</returns>
    Task<bool> CheckIfExistsAsync(long id);
    
    /// <summary>
    /// Gets a list of simple schedule definition id, title pairs with the requested schedule type (Single or Repeated)
    /// </summary>
    /// <param name="mode">The requested schedule mode.</param>
    /// <returns>List of schedule definitions with the given type.</returns>
    Task<List<IdTitlePair>> FindByModeAsync(ScheduleTypeMode mode);
    
    /// <summary>
    /// Creates new schedule definition.
    /// </summary>
    /// <param name="model">New schedule definition model.</param>
    /// <returns>Id of created schedule definition model.</returns>
    Task<long> AddAsync(ScheduleDefinitionModelCreate model);

    /// <summary>
    /// Updates schedule definition.
    /// </summary>
    /// <param name="model">Schedule definition model to be updated.</param>
    Task UpdateAsync(ScheduleDefinitionModelEdit model);

    /// <summary>
    /// Deletes schedule definition with the specified id.
    /// </summary>
    /// <param name="id">Schedule definition id.</param>
    Task DeleteAsync(long id);
}
