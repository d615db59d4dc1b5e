/*
 * Stores an int settings value per WarehouseEntities value and queries WarehouseSettingToEntity
 * rows through an optional expression predicate that defaults to null.
 */
using System.Linq.Expressions;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.BusinessLogic.Abstractions.Services
{
    public interface IWarehouseSettingsToEntityService
    {
        Task CreateAsync(GalmeRo.Common.Enums.WarehouseStatic.WarehouseEntities entity, int settings);
        Task<List<WarehouseSettingToEntity>> GetAsync(Expression<Func<WarehouseSettingToEntity, bool>>? predicat = null);
        Task UpdateAsync(GalmeRo.Common.Enums.WarehouseStatic.WarehouseEntities entitiy, int settings);
    }
}
