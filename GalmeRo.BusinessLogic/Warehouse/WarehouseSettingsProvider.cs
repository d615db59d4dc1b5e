/*
 * Keeps warehouse setting records in the database and decides which record serves a given
 * stored-entity type. Create and update serialize the caller's parameter dictionary plus a "Path"
 * entry to JSON, in the same shape LocalFileSystemSettings reads, and encrypt it with the
 * credential manager. ExtractAsync maps the type's name to a WarehouseEntities value and prefers
 * an explicit WarehouseSettingToEntity row. Otherwise it falls back to default record 1 or 2,
 * inserting that default from Constants the first time it is needed. Listing combines a dynamic
 * text filter, the filter's own expression, sorting and paging in one query.
 */
using System.Linq.Dynamic.Core;
using System.Linq.Expressions;
using System.Text.Json;
using Master.Common;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using GalmeRo.BusinessLogic.Abstractions.Models;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Exceptions;
using GalmeRo.BusinessLogic.Specifications;
using GalmeRo.Common.Enums;
using static GalmeRo.Common.Enums.WarehouseStatic;
using GalmeRo.Common.Filters;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Infrastructure.Exceptions;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Interfaces;
using GalmeRo.Common.ViewModels;
using GalmeRo.Common.ViewModels.Lists;
using GalmeRo.Infrastructure.EntityFramework;


namespace GalmeRo.BusinessLogic.Warehouse
{
    public sealed class WarehouseSettingsProvider : IWarehouseSettingsProvider
    {
        private readonly IMasterDatabaseFactory _databaseFactory;
        private readonly ICredentialManager _credentialManager;
        private readonly ILogger<WarehouseSettingsProvider> _logger;
        private readonly IDateTimeProvider _dateTimeProvider;

        public WarehouseSettingsProvider(IMasterDatabaseFactory databaseFactory, ICredentialManager credentialManager,
            ILogger<WarehouseSettingsProvider> logger, IDateTimeProvider dateTimeProvider)
        {
            _databaseFactory = databaseFactory;
            _credentialManager = credentialManager;
            _logger = logger;
            _dateTimeProvider = dateTimeProvider;
        }

        public async Task<WarehouseSetting> CreateAsync(WarehouseSettingsModel createModel)
        {
            return await _databaseFactory.RunInTransactionAsync(async (database) =>
            {
                // The caller's model is changed in place. Add throws ArgumentException if
                // Parameters already holds a "Path" key, so the path must come only through the
                // Path property.
                createModel.Parameters ??= new Dictionary<string, string>();
                createModel.Parameters.Add("Path", createModel.Path);

                var configuration = JsonSerializer.Serialize(createModel.Parameters);
                // Credential info is fetched on each call, and the stored Configuration holds only
                // the encrypted JSON.
                var encryptedConfiguration = _credentialManager.EncryptData(configuration, await _credentialManager.GetCredentialInfo());

                var warehouseSettings = new WarehouseSetting
                {
                    Path = createModel.Path,
                    Configuration = encryptedConfiguration,
                    Type = createModel.Type,
                    Name = createModel.Name
                };

                database.Insert(warehouseSettings);
                await database.CommitAsync();
                return warehouseSettings;
            });

        }

        public async Task<WarehouseSetting> UpdateAsync(WarehouseSettingsModelEdit editModel)
        {
            return await _databaseFactory.RunInTransactionAsync(async (database) =>
            {
                var warehouseSettings = await database.GetByIdAsync<WarehouseSetting>(editModel.Id);

                editModel.Parameters ??= new Dictionary<string, string>();
                // Same rule as CreateAsync: a "Path" key already present in Parameters makes Add
                // throw.
                editModel.Parameters.Add("Path", editModel.Path);

                var configuration = JsonSerializer.Serialize(editModel.Parameters);
                var encryptedConfiguration =
                    _credentialManager.EncryptData(configuration, await _credentialManager.GetCredentialInfo());

                // Only Path and Configuration change; Name and Type keep their stored values.
                warehouseSettings.Path = editModel.Path;
                warehouseSettings.Configuration = encryptedConfiguration;

                database.Update(warehouseSettings);
                await database.CommitAsync();
                return warehouseSettings;
            });
        }

        public async Task DeleteAsync(int warehouseSettingsId)
        {
            try
            {
                await _databaseFactory.RunInTransactionAsync(async (database) =>
                {
                    var settings = await database.GetByIdOrThrowAsync<WarehouseSetting>(warehouseSettingsId);
                    database.Remove(settings);
                    await database.CommitAsync();
                });
            }
            catch (Exception e)
            {
                // Every failure ends here, including a missing id. The original exception is
                // logged but not attached to the ReferenceDeletionException, so callers see only
                // the id.
                _logger.LogError(e, "WarehouseSettings.Id: {0}", warehouseSettingsId);
                throw new ReferenceDeletionException(
                    string.Format("Error occurred during warehouse settings ({0}) deletion", warehouseSettingsId));
            }
        }

        public async Task<WarehouseSetting> ExtractAsync<M>() where M : IStoredEntity
        {
            return await _databaseFactory.RunInTransactionAsync(async (database) =>
            {
                // The lookup uses the unqualified type name of M, so only types registered under
                // that name in WarehouseEntitiesDict are accepted.
                if (!WarehouseEntitiesDict.TryGetValue(typeof(M).Name, out var entity))
                {
                    throw new ItemNotFoundException();
                }

                var settingToEntity =
                    await database.FindAsync<WarehouseSettingToEntity>(x => x.Entity == entity);

                // An explicit mapping wins and nothing is written, so no commit is needed.
                if (settingToEntity != null) return settingToEntity.Setting;

                var settings = await GetWarehouseSettings(entity, database);
                // The commit persists a default setting that GetDefaultAsync may have just
                // inserted.
                await database.CommitAsync();
                return settings;
            });
        }

        /// <summary>
        /// Works in the caller's context and never commits; if a default setting gets inserted, the
        /// caller's own commit saves it.
        /// </summary>
        public async Task<WarehouseSetting> ExtractAsync<M>(IMasterDataBase context) where M : IStoredEntity
        {
            if (!WarehouseEntitiesDict.TryGetValue(typeof(M).Name, out var entity))
            {
                throw new ItemNotFoundException();
            }

            var settingToEntity = await context.FindAsync<WarehouseSettingToEntity>(x => x.Entity == entity);
            if (settingToEntity != null) return settingToEntity.Setting;

            return await GetWarehouseSettings(entity, context); 
        }

        private async Task<WarehouseSetting> GetDefaultAsync(IMasterDataBase context, long defaultSettingsId)
        {
            var item = await context.GetByIdAsync<WarehouseSetting>(defaultSettingsId);
            if (item != null)
            {
                return item;
            }

            // there is no static result entry in db, return static
            item = Constants.DefaultWarehouseSettings.Single(p => p.Id == defaultSettingsId);
            // A missing row is filled from the matching entry in
            // Constants.DefaultWarehouseSettings; Single throws if no entry, or more than one, has
            // that id.
            return context.Insert(item);
        }

        public async Task<List<WarehouseSetting>> GetList()
        {
            // Rows with Id 0 are left out of the result.
            return (await _databaseFactory.QueryAsync<WarehouseSetting>(async (settings) =>
                    await settings.Where(x => x.Id != 0).ToListAsync()))
                .ToList();
        }

        public async Task<WarehouseSetting> GetById(int id)
        {
            return await _databaseFactory.GetByIdOrThrowAsync<WarehouseSetting>(id);
        }

        public async Task<ListItemsResult<WarehouseSettingsViewModelListItem>> List(
            WarehouseSettingsListFilter filter, ListSortingModel[] sorters,
            int clientTimeZoneOffset, int skip, int take)
        {
            return await _databaseFactory.QueryAsync<WarehouseSetting, ListItemsResult<WarehouseSettingsViewModelListItem>>(async (query) =>
            {
                var filterText =
                    ExpressionTextBuilder.GetCustomFilterString(filter,
                        _dateTimeProvider, clientTimeZoneOffset);
                // The text filter is parsed by System.Linq.Dynamic.Core, and the typed expression
                // on the next step narrows the same query further.
                if (!string.IsNullOrEmpty(filterText))
                {
                    query = query.Where(filterText);
                }
                
                query = query.Where(filter.ToExpression());

                // With no sorters, ordering by Id keeps Skip and Take stable between pages.
                if (sorters == null || sorters.Length == 0)
                {
                    query = query.OrderBy(x=> x.Id);
                }
                else
                {
                    query = query.OrderBy(sorters.ToOrdering(MapSortingField));
                }
                
                // The count is taken before paging, so totalCount covers all matches. For example,
                // 45 matching rows with skip 20 and take 10 return ten items and a totalCount of
                // 45.
                int totalCount = await query.CountAsync();
                
                // IsDefault is true only for ids listed in WarehouseStatic.DefaultWarehouses.
                return new ListItemsResult<WarehouseSettingsViewModelListItem>((await query.Skip(skip).Take(take).ToListAsync()).Select(i =>
                    new WarehouseSettingsViewModelListItem
                    {
                        Id = i.Id,
                        IsDefault = WarehouseStatic.DefaultWarehouses.Contains(i.Id),
                        Name = i.Name,
                        Path = i.Path,
                        TypeName = i.Type.ToString(),
                        CreatedOn = i.CreatedOn,
                        ModifiedOn = i.ModifiedOn
                    }).ToList(), totalCount);
            });
        }
        
        private string MapSortingField(string field)
        {
            var fieldPropertyMap = new Dictionary<string, string>()
            {

                { "id", nameof(WarehouseSetting.Id) },
                { "name", nameof(WarehouseSetting.Name) },
                { "typeName", nameof(WarehouseSetting.Type) },
                { "path", nameof(WarehouseSetting.Path) },
            };

            // Maps client column names to entity properties; for example, "typeName" becomes
            // "Type". Unknown, null or empty names pass through unchanged to the ordering builder.
            return !string.IsNullOrEmpty(field) && fieldPropertyMap.TryGetValue(field, out var propertyName)
                ? propertyName
                : field;
        }

        private async Task<WarehouseSetting> GetWarehouseSettings(WarehouseStatic.WarehouseEntities entities,
            IMasterDataBase context)
        {
            // Workflow, CredentialFile and QueueItemAttachmentFile use default setting 2; every
            // other entity kind uses default setting 1.
            switch (entities)
            {
                case WarehouseStatic.WarehouseEntities.Workflow:
                    return await GetDefaultAsync(context, 2);
                case WarehouseStatic.WarehouseEntities.CredentialFile:
                    return await GetDefaultAsync(context, 2);
                case WarehouseStatic.WarehouseEntities.QueueItemAttachmentFile:
                    return await GetDefaultAsync(context, 2);
                default:
                    return await GetDefaultAsync(context, 1);
            }
        }
    }
}
