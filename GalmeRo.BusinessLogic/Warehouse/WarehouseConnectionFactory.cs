/*
 * Turns a warehouse setting into a connection holder that is ready to use. The entity overload
 * finds the setting and hands its type and stored configuration to the type overload. That
 * overload creates the matching provider, decrypts the configuration with the credential manager
 * and calls Configure before wrapping the provider. The holder comes back configured but not yet
 * connected.
 */
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Warehouse.Providers;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Infrastructure.Exceptions;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Interfaces;
using static GalmeRo.Common.Enums.WarehouseStatic;

namespace GalmeRo.BusinessLogic.Warehouse
{
    /// <summary>
    /// Builds the provider for a warehouse setting (master database or local file system) and
    /// configures it with the setting's decrypted configuration.
    /// </summary>
    public sealed class WarehouseConnectionFactory : IWarehouseConnectionFactory
    {
        private readonly IMasterDatabaseFactory _databaseFactory;
        private readonly ICredentialManager _credentialManager;

        public WarehouseConnectionFactory(IMasterDatabaseFactory databaseFactory, ICredentialManager credentialManager)
        {
            _databaseFactory = databaseFactory;
            _credentialManager = credentialManager;
        }

        public async Task<WarehouseConnectionHolderBase<TM>> GetConnectionAsync<TM>(TM storableEntity)
            where TM : class, IStoredEntity
        {
            // Uses the loaded navigation property when there is one, which saves a query.
            // Otherwise it reads the setting by SettingId. A missing row throws
            // ItemNotFoundException instead of passing null on.
            var setting = storableEntity.Setting
                          ?? await _databaseFactory.GetByIdAsync<WarehouseSetting>(storableEntity.SettingId)
                          ?? throw new ItemNotFoundException("Warehouse settings not found");

            return await GetConnectionAsync<TM>(setting.Type, setting.Configuration);
        }

        public async Task<WarehouseConnectionHolderBase<TM>> GetConnectionAsync<TM>(WarehouseProviderType type, string configuration)
            where TM : class, IStoredEntity
        {
            IWarehouseConnection connection;
            IWarehouseConnectionComposition<TM> composition;

            // Each provider object implements both interfaces, so one instance fills both the
            // connection and the composition slot.
            switch (type)
            {
                case WarehouseProviderType.MasterDb:
                    // MasterDbConnection requires a parameterless constructor on the entity, which
                    // every stored entity has but TM does not promise, so it is made by reflection.
                    var masterDbConnection = (IWarehouseConnection<TM>)Activator.CreateInstance(
                        typeof(MasterDbConnection<>).MakeGenericType(typeof(TM)), _databaseFactory)!;
                    connection = masterDbConnection;
                    composition = masterDbConnection;
                    break;
                case WarehouseProviderType.LocalFileSystem:
                    var localFileSystem = new LocalFileSystem<TM>();
                    connection = localFileSystem;
                    composition = localFileSystem;
                    break;
                default:
                    // A provider type with no case here throws, rather than producing a holder
                    // with no connection.
                    throw new ArgumentOutOfRangeException(nameof(type), type, "Unknown warehouse provider type");
            }

            // A null or empty configuration skips decryption, and Configure receives an empty
            // string. Otherwise the credential info is fetched first and used to decrypt the
            // stored text.
            var settings = string.IsNullOrEmpty(configuration)
                ? string.Empty
                : _credentialManager.DecryptData(configuration, await _credentialManager.GetCredentialInfo());

            // Configure runs before the holder is built, so a holder never wraps an unconfigured
            // connection.
            connection.Configure(settings);

            return new WarehouseConnectionHolderBase<TM>(connection, composition);
        }
    }
}
