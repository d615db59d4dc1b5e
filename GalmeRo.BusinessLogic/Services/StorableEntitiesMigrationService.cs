/*
 * Runs a storage migration for one warehouse entity kind and tracks it as a ChangeStorable
 * background process. The availability and current-settings queries look at processes in New or
 * InProgress state. Starting a run saves the settings as a new InProgress process, reads them back
 * and sends the work to the generic migrator for the chosen entity kind. Start and stop share a
 * cancellation token registered under one key, so stopping reaches the running migrator. When a
 * run's process record exists, the run writes an audit record of its outcome and cancels the
 * shared token as it ends.
 */
using Microsoft.Extensions.Logging;
using GalmeRo.BusinessLogic.Abstractions.Models.Audit;
using GalmeRo.BusinessLogic.Abstractions.Models.StoredEntity;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Identity;
using GalmeRo.Common.Infrastructure.Exceptions;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Services.Abstractions;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using WarehouseEntities = GalmeRo.Common.Enums.WarehouseStatic.WarehouseEntities;

namespace GalmeRo.BusinessLogic.Services;

public class StorableEntitiesMigrationService : IStorableEntitiesMigrationService
{
    private readonly ILogger<IStorableEntitiesMigrationService> _logger;
    private readonly IMasterUser _masterUser;
    private readonly IBackgroundProcessService _backgroundProcessService;
    private readonly IStorableEntitiesMigrator _storableEntitiesMigrator;
    private readonly IAuditService _auditService;
    private readonly ICancellationService _cancellationService;
    /// <summary>
    /// Both TryStartMigrationAsync and StopMigrationAsync look up the token by this key, so the two
    /// must use the same string.
    /// </summary>
    private const string MigrationCancellationTokenKey = "migration";

    public StorableEntitiesMigrationService(ILogger<IStorableEntitiesMigrationService> logger, 
        IMasterUser masterUser, 
        IBackgroundProcessService backgroundProcessService, 
        IStorableEntitiesMigrator storableEntitiesMigrator, 
        IAuditService auditService,
        ICancellationService cancellationService)
    {
        _logger = logger;
        _masterUser = masterUser;
        _backgroundProcessService = backgroundProcessService;
        _storableEntitiesMigrator = storableEntitiesMigrator;
        _auditService = auditService;
        _cancellationService = cancellationService;
    }

    /// <summary>
    /// Returns true only when no ChangeStorable process is in New or InProgress state.
    /// </summary>
    public async Task<bool> MigrationIsAvailableAsync() =>
        !await _backgroundProcessService.CheckStatesAsync(BackgroundAction.ChangeStorable, new []
        {
            BackgroundProcessState.InProgress,
            BackgroundProcessState.New
        });

    public async Task<StorableEntitiesMigratorSettings?> MigrationInProcessAsync()
    {
        var processes = await _backgroundProcessService.GetProcessesAsync(BackgroundAction.ChangeStorable, new[]
        {
            BackgroundProcessState.InProgress,
            BackgroundProcessState.New
        });

        // When several processes match, only the first one's settings are returned; when none
        // match, the result is null.
        return processes.Any() ? JsonSerializer.Deserialize<StorableEntitiesMigratorSettings>(processes[0].Settings) : null;
    }

    public async Task<bool> TryStartMigrationAsync(StorableEntitiesMigratorSettings migrationSettings)
    {
        // Only an InProgress process blocks a new start here. A process left in New does not,
        // although MigrationIsAvailableAsync counts New as busy.
        if (await _backgroundProcessService.CheckStatesAsync(BackgroundAction.ChangeStorable,
                [BackgroundProcessState.InProgress]))
        {
            _logger.LogError("Migration already has started");
            return false;
        }

        // The state is declared outside the try so the finally block can choose its audit text
        // from whatever state was reached.
        var state = BackgroundProcessState.InProgress;
        var backgroundProcess =
            await _backgroundProcessService.AddProcessAsync(BackgroundAction.ChangeStorable,
                JsonSerializer.Serialize(migrationSettings), _masterUser.Login,
                state);

        try
        {
            try
            {
                var settings = JsonSerializer.Deserialize<StorableEntitiesMigratorSettings>(backgroundProcess.Settings);
                
                var ct = _cancellationService.AddToken(MigrationCancellationTokenKey);
                
                // Null settings, or an entity kind outside the four listed, reach the default arm
                // and throw ItemNotFoundException. The catch then turns that into Failed.
                // Otherwise the state returned by the migrator becomes the process's final state.
                state = settings?.WarehouseEntity switch
                {
                    WarehouseEntities.ProjectVersions =>
                        await _storableEntitiesMigrator.MigrateAsync<RpaProjectVersion>(ct),
                    WarehouseEntities.ProjectTemplateVersions =>
                        await _storableEntitiesMigrator.MigrateAsync<RpaProjectTemplateVersion>(  ct),
                    WarehouseEntities.DependencyVersions =>
                        await _storableEntitiesMigrator.MigrateAsync<DependencyVersion>( ct),
                    WarehouseEntities.QueueItemAttachmentFile =>
                        await _storableEntitiesMigrator.MigrateAsync<DataQueueItemAttachmentFile>( ct),
                    _ => throw new ItemNotFoundException()
                };

                // This write happens after the migrator returns. It can therefore replace a
                // Cancelled state that StopMigrationAsync set meanwhile with whatever state the
                // migrator reported.
                await _backgroundProcessService.ChangeProcessStateAsync(backgroundProcess, state);

                // Any state other than Completed, such as Cancelled, gives false.
                return state == BackgroundProcessState.Completed;
            }
            catch (Exception e)
            {
                _logger.LogError(e?.ToString());
                state = BackgroundProcessState.Failed;
                await _backgroundProcessService.ChangeProcessStateAsync(backgroundProcess, state);
                return false;
            }
        }
        finally
        {
            // For example, Completed gives "Storage has been migrated" and Cancelled gives
            // "Migration cancelled". Failed, or a state still InProgress, gives "Migration
            // failed".
            var stateDescription = state switch
            {
                BackgroundProcessState.Completed => "Storage has been migrated",
                BackgroundProcessState.Cancelled => "Migration cancelled",
                _ => "Migration failed",
            };

            await _auditService.AddAuditRecord(new AuditRecord(
                backgroundProcess.User,
                LoggableAction.Update,
                "Storable", stateDescription, "", "", "", "", "", "", "", "", ""));
        
            // The token is cancelled on every exit from the try, successful or not, after the
            // audit record is written.
            _cancellationService.CancelToken(MigrationCancellationTokenKey);
        }
    }


    public async Task StopMigrationAsync()
    {
        // The token is cancelled before any state is updated. Then every New or InProgress
        // ChangeStorable process is marked Cancelled, including ones with no running migrator
        // behind them.
        _cancellationService.CancelToken(MigrationCancellationTokenKey);
        foreach (var process in await _backgroundProcessService.GetProcessesAsync(BackgroundAction.ChangeStorable,
                     new[]
                     {
                         BackgroundProcessState.New,
                         BackgroundProcessState.InProgress
                     }))
        {
            await _backgroundProcessService.ChangeProcessStateAsync(process, BackgroundProcessState.Cancelled);
        }
        
    }
}
