using GalmeRo.Common.Models.Interfaces;
using static GalmeRo.Common.Enums.WarehouseStatic;

namespace GalmeRo.BusinessLogic.Warehouse
{
    /// <summary>
    /// Creates configured connections to the warehouse provider that stores an entity's file.
    /// </summary>
    public interface IWarehouseConnectionFactory
    {
        /// <summary>Connection for the warehouse setting the entity is stored under.</summary>
        Task<WarehouseConnectionHolderBase<TM>> GetConnectionAsync<TM>(TM storableEntity)
            where TM : class, IStoredEntity;

        /// <summary>Connection of the given provider type; configuration is the stored (encrypted) setting configuration.</summary>
        Task<WarehouseConnectionHolderBase<TM>> GetConnectionAsync<TM>(WarehouseProviderType type, string configuration)
            where TM : class, IStoredEntity;
    }
}
