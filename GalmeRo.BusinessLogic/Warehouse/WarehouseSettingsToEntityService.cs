/*
 * Reads and writes the rows that bind a WarehouseEntities kind to a warehouse setting id;
 * WarehouseSettingsProvider.ExtractAsync checks these explicit mappings before it falls back to a
 * default setting. Each write runs through the database factory's transaction helper and logs the
 * id of the affected row.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.BusinessLogic.Warehouse
{
    public class WarehouseSettingsToEntityService : IWarehouseSettingsToEntityService
    {
        private readonly ILogger<WarehouseSettingsToEntityService> _logger;
        private readonly IMasterDatabaseFactory _databaseFactory; 
        
        public WarehouseSettingsToEntityService(IMasterDatabaseFactory databaseFactory, ILogger<WarehouseSettingsToEntityService> logger)
        {
            _databaseFactory = databaseFactory;
            _logger = logger;
        }

        /// <summary>
        /// A null predicate returns every row, since the x != null filter holds for each loaded
        /// entity.
        /// </summary>
        public async Task<List<WarehouseSettingToEntity>> GetAsync(Expression<Func<WarehouseSettingToEntity, bool>> predicat = null)
        {
            return (await _databaseFactory.QueryAsync<WarehouseSettingToEntity>(async (items) => predicat == null
                ? await items.Where(x => x != null).ToListAsync()
                : await items.Where(predicat).ToListAsync())).ToList();
        }

        public async Task CreateAsync(WarehouseStatic.WarehouseEntities entity, int settings)
        {
            await _databaseFactory.RunInTransactionAsync(async (database) =>
            {
                var warehouseSettingsToEntities = new WarehouseSettingToEntity()
                {
                    Entity = entity,
                    SettingId = settings
                };

                var createdItem = database.Insert(warehouseSettingsToEntities);
                await database.CommitAsync();
                _logger.LogInformation("WarehouseSettingsToEntity with id {Id} was created", createdItem.Id);
          
            });
        }

        public async Task UpdateAsync(WarehouseStatic.WarehouseEntities entitiy, int settings)
        {
           await _databaseFactory.RunInTransactionAsync(async (database) =>
           {
               // Acts as an upsert. A missing mapping is created through CreateAsync, which makes
               // its own RunInTransactionAsync call rather than using this database. An existing
               // mapping is changed here and committed.
               var item = await database.FindAsync<WarehouseSettingToEntity>(x => x.Entity == entitiy);
               if (item == null)
               {
                   await CreateAsync(entitiy, settings);
               }
               else
               {
                   UpdateAsync(database, item, settings);
                   await database.CommitAsync();
               }
           });
        }
        
        /// <summary>
        /// Only marks the row as updated; the caller must commit, and the log line is written
        /// before that commit.
        /// </summary>
        private void UpdateAsync(IMasterDataBase context, WarehouseSettingToEntity warehouseSettingToEntity, int settingId)
        {
            warehouseSettingToEntity.SettingId = settingId;
            context.Update(warehouseSettingToEntity);
            _logger.LogInformation("WarehouseSettingsToEntity with id {Id} was updated", warehouseSettingToEntity.Id);
        }
    }
    
}
