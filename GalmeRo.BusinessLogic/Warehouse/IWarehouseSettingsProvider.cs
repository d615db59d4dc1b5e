/*
 * Declares the settings side of the warehouse layer. It creates, updates and deletes a
 * WarehouseSetting, reads settings by id or as a whole list, and pages a filtered, sorted list for
 * display. It also resolves the setting that serves a stored entity type M.
 */
using GalmeRo.BusinessLogic.Abstractions.Models;
using GalmeRo.Common.Filters;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Interfaces;
using GalmeRo.Common.ViewModels;
using GalmeRo.Common.ViewModels.Lists;

namespace GalmeRo.BusinessLogic.Warehouse
{
    /// <summary>
    /// Stores warehouse (file storage) settings and resolves which setting serves each stored entity kind.
    /// </summary>
    public interface IWarehouseSettingsProvider
    {
        Task<WarehouseSetting> CreateAsync(WarehouseSettingsModel createModel);

        Task<WarehouseSetting> UpdateAsync(WarehouseSettingsModelEdit editModel);

        Task DeleteAsync(int warehouseSettingsId);

        Task<WarehouseSetting> ExtractAsync<M>() where M : IStoredEntity;

        /// <summary>
        /// Takes an open session, so the lookup can run inside the caller's transaction rather than
        /// a session of its own.
        /// </summary>
        Task<WarehouseSetting> ExtractAsync<M>(IMasterDataBase context) where M : IStoredEntity;

        Task<List<WarehouseSetting>> GetList();

        Task<WarehouseSetting> GetById(int id);

        Task<ListItemsResult<WarehouseSettingsViewModelListItem>> List(
            WarehouseSettingsListFilter filter, ListSortingModel[] sorters,
            int clientTimeZoneOffset, int skip, int take);
    }
}
