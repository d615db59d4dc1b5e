/*
 * Names which warehouse entity kind a storable entity migration works on.
 */
using static GalmeRo.Common.Enums.WarehouseStatic;

namespace GalmeRo.BusinessLogic.Abstractions.Models.StoredEntity
{
    public class StorableEntitiesMigratorSettings
    {
        public WarehouseEntities WarehouseEntity { get; set; }
    }
}
