/*
 * Moves the files of stored entities of type T into the storage described by the current warehouse
 * setting for T. MigrateAsync selects every entity of that type whose SettingId differs from the
 * current setting's Id, then handles them one at a time. For each one it reads the file, checks
 * its hash, writes it to the new storage, deletes the old copy and only then updates SettingId.
 * Failures on a single entity are logged and audited without stopping the loop, while cancellation
 * or missing settings end the run with a Cancelled or Failed state.
 */
using Microsoft.EntityFrameworkCore;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Extensions;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Models.Interfaces;
using GalmeRo.BusinessLogic.Abstractions.Models.Audit;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Exceptions;
using GalmeRo.Common.Exceptions;
using GalmeRo.BusinessLogic.Warehouse;
using Microsoft.Extensions.Logging;

// ReSharper disable ConditionIsAlwaysTrueOrFalse
// ReSharper disable HeuristicUnreachableCode

namespace GalmeRo.BusinessLogic.Services;

public class StorableEntitiesMigrator : IStorableEntitiesMigrator
{
    private readonly ILogger<StorableEntitiesMigrator> _logger;
    private readonly IAuditService _auditService;
    private readonly IStoredEntityService _storedEntityService;
    private readonly IWarehouseConnectionFactory _warehouseConnectionFactory;
    private readonly IWarehouseSettingsProvider _warehouseSettingsProvider;
    private readonly IMasterDatabaseFactory _databaseFactory;
    
    public StorableEntitiesMigrator(
        ILogger<StorableEntitiesMigrator> logger,
        IAuditService auditService,
        IStoredEntityService storedEntityService,
        IWarehouseConnectionFactory warehouseConnectionFactory,
        IWarehouseSettingsProvider warehouseSettingsProvider,
        IMasterDatabaseFactory databaseFactory)
    {
        _logger = logger;
        _auditService = auditService;
        _storedEntityService = storedEntityService;
        _warehouseConnectionFactory = warehouseConnectionFactory;
        _warehouseSettingsProvider = warehouseSettingsProvider;
        _databaseFactory = databaseFactory;
    }

    /// <summary>
    /// Migrate files between storage for entities implementing IStoredEntity
    /// </summary>
    public async Task<BackgroundProcessState> MigrateAsync<T>(CancellationToken cancellationToken)
        where T : class, IStoredEntity
    {
        try
        {
            // A null setting throws BusinessLogicException here, which the general catch below
            // turns into Failed.
            var warehouseSettings = await GetWarehouseSettingsAsync<T>();
            // IgnoreQueryFilters makes entities excluded by model-level query filters get migrated
            // too.
            var storableEntities = await _databaseFactory.QueryAsync<T, List<T>>(
                items => items.IgnoreQueryFilters()
                    .Where(p => p.SettingId != warehouseSettings.Id)
                    .ToListAsync(cancellationToken));
            await MoveAllAsync(storableEntities, cancellationToken);
        }
        catch (OperationCanceledException)
        {
            _logger.LogError("Migration cancelled");

            return BackgroundProcessState.Cancelled;
        }
        catch (Exception ex)
        {
            _logger.LogError("Error move in migrations {ex}", ex);

            return BackgroundProcessState.Failed;
        }

        return BackgroundProcessState.Completed;
    }

    private async Task<WarehouseSetting> GetWarehouseSettingsAsync<T>()
        where T : class, IStoredEntity =>
        await _warehouseSettingsProvider.ExtractAsync<T>() ??
        throw new BusinessLogicException("Warehouse settings not found");

    private async Task MoveAllAsync<T>(List<T> storableEntities, CancellationToken cancellationToken)
        where T : class, IStoredEntity
    {
        // The setting is read again here, and the same instance is used as the target for every
        // entity in the list.
        var newSettings = await _warehouseSettingsProvider.ExtractAsync<T>();
        
        if (newSettings is null)
        {
            throw new BusinessLogicException("Warehouse settings not found");
        }

        foreach (var storableEntity in storableEntities)
        {
            // Cancellation is checked only between entities, so a move that has already started
            // runs to its end.
            cancellationToken.ThrowIfCancellationRequested();
            
            // A failure on one entity does not stop the others. If it throws before the SettingId
            // update, the entity still differs from the current setting and is selected again on
            // the next run.
            try
            {
                await TryToMoveAsync(storableEntity, newSettings);
            }
            catch (Exception ex)
            {
                _logger.LogError("File {storableEntity.FileId} migration error: {ex}", storableEntity.FileId, ex);
                await AddAuditRecordAsync($"Error occurred during file {storableEntity.FileId} migration", LoggableAction.FileMigrationError);
            }
        }
    }

    private async Task TryToMoveAsync<T>(T storableEntity, WarehouseSetting newSetting)
        where T : class, IStoredEntity
    {
        // The read stream is disposed at the end of this block, before the old file is deleted.
        await using (var fileStream = await _storedEntityService.GetFileAsync(storableEntity))
        {
            // Stream.Null is how a missing file is reported. The entity is audited and skipped, so
            // nothing is written, deleted or updated.
            if (fileStream == Stream.Null)
            {
                await AddAuditRecordAsync($"File not found {typeof(T).Name} {storableEntity.FileId}", LoggableAction.FileMigrationError);

                return;
            }

            var fileHash = fileStream.ComputeHash();
            // The comparison ignores case, so a hash stored in upper-case hex still matches a
            // lower-case computed value. On a mismatch the file is not copied.
            if (!fileHash.Equals(storableEntity.HashSum, StringComparison.OrdinalIgnoreCase))
            {
                await AddAuditRecordAsync($"Incorrect checksum for file {typeof(T).Name} {storableEntity.FileId}", LoggableAction.FileMigrationError);
                
                return;
            }
            
            await SaveEntityInNewStorageAsync(storableEntity, fileStream, newSetting);
        }

        // A failed delete is logged and audited but not rethrown. SettingId is still updated, so
        // the entity points to the new storage while the old copy may remain.
        try
        {
            await RemoveEntityFromOldStorageAsync(storableEntity);
        }
        catch (Exception ex)
        {
            _logger.LogError("Could not delete the file {storableEntity.FileId} {ex}", storableEntity.FileId, ex.Message);
            await AddAuditRecordAsync($"Could not delete the file {storableEntity.FileId}", LoggableAction.FileMigrationError);
        }

        await UpdateEntityStorageSettingsAsync(storableEntity, newSetting);
    }

    private async Task SaveEntityInNewStorageAsync<T>(T storableEntity, Stream fileStream, WarehouseSetting setting)
        where T : class, IStoredEntity
    {
        // The entity is reloaded inside the transaction, and a connection is opened for the
        // setting's Type and Configuration to write the stream.
        await _databaseFactory.RunInTransactionAsync(
            async db =>
            {
                var entityWithFile = await db.GetByIdAsync<T>(storableEntity.Id);
                using var warehouseConnection =
                    await _warehouseConnectionFactory.GetConnectionAsync<T>(setting.Type, setting.Configuration);
                await warehouseConnection.Connection.CreateAsync(entityWithFile, fileStream);
                await db.CommitAsync();
            });
    }
        

    private async Task UpdateEntityStorageSettingsAsync<T>(T storableEntity, WarehouseSetting setting)
        where T : class, IStoredEntity =>
        await _databaseFactory.RunInTransactionAsync(async db =>
        {
            // The update uses a fresh copy loaded in its own transaction, separate from the write
            // and the delete.
            var model = await db.GetByIdAsync<T>(storableEntity.Id);
            model.SettingId = setting.Id;
            await db.CommitAsync();
        });

    private async Task RemoveEntityFromOldStorageAsync<T>(T storableEntity)
        where T : class, IStoredEntity =>
        await _databaseFactory.RunInTransactionAsync(async db =>
        {
            // The file is deleted through the stored-entity service using the reloaded entity,
            // which still carries the old SettingId.
            var entityWithFile = await db.GetByIdAsync<T>(storableEntity.Id);
            await _storedEntityService.DeleteFileAsync(entityWithFile);
            await db.CommitAsync();
        });
    
    /// <summary>
    /// Builds an audit record that has only the action, the section name taken from the enum, and
    /// the comment. Every other field is left empty.
    /// </summary>
    private async Task AddAuditRecordAsync(string comment, LoggableAction loggableAction) => await _auditService.AddAuditRecord(
        new AuditRecord(
            string.Empty,
            loggableAction,
            Sections.StorableEntitiesMigrator.ToString(),
            comment,
            "",
            "",
            "",
            "",
            "",
            "",
            "",
            "",
            ""));
}
