using Microsoft.EntityFrameworkCore;
using GalmeRo.BusinessLogic.Abstractions.Models.Settings;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Constants;
using GalmeRo.Common.Extensions;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Services;

/// <summary>
/// Reads and writes the Setting rows (one per SettingType) and keeps the maintenance mode, which is
/// stored as the number of its <see cref="MaintenanceMode"/> value.
/// </summary>
public class SettingsService : ISettingsService
{
    private readonly IMasterDatabaseFactory _databaseFactory;
    private readonly ICredentialManager _credentialManager;

    public SettingsService(IMasterDatabaseFactory databaseFactory, ICredentialManager credentialManager)
    {
        _databaseFactory = databaseFactory;
        _credentialManager = credentialManager;
    }

    /// <summary>
    /// A missing or unreadable setting means Normal.
    /// </summary>
    public async Task<MaintenanceMode> GetMaintenanceModeAsync()
    {
        var value = await GetSettingsRecordAsync(SettingType.MaintenanceMode);

        if (int.TryParse(value, out var number) && Enum.IsDefined(typeof(MaintenanceMode), number))
        {
            return (MaintenanceMode)number;
        }

        return Enum.TryParse<MaintenanceMode>(value, out var mode) ? mode : MaintenanceMode.Normal;
    }

    public async Task SetMaintenanceModeAsync(MaintenanceMode mode)
    {
        await UpdateSettingsRecord(SettingType.MaintenanceMode, ((int)mode).ToString());
    }

    public async Task NormalModeProcessStartAsync()
    {
        await SetMaintenanceModeAsync(MaintenanceMode.Normal);
    }

    /// <summary>
    /// Emergency mode is added to an active maintenance mode.
    /// </summary>
    public async Task EmergencyModeProcessStartAsync()
    {
        var current = await GetMaintenanceModeAsync();

        await SetMaintenanceModeAsync(current.IsMaintenanceModeActivated()
            ? MaintenanceMode.MaintenanceAndEmergencyMode
            : MaintenanceMode.EmergencyMode);
    }

    /// <summary>
    /// Stores the stop parameters (soft stop, emergency stop delay) and switches maintenance mode on,
    /// keeping an active emergency mode.
    /// </summary>
    public async Task MaintenanceModeProcessStartAsync(MaintenanceModeParams maintenanceModeParams)
    {
        await UpdateSettingsRecord(SettingType.SoftStopTask, maintenanceModeParams.SoftStop.ToString());
        await UpdateSettingsRecord(SettingType.EmergencyStopDelay, maintenanceModeParams.Delay.ToString());

        var current = await GetMaintenanceModeAsync();

        await SetMaintenanceModeAsync(current.IsEmergencyModeActivated()
            ? MaintenanceMode.MaintenanceAndEmergencyMode
            : MaintenanceMode.MaintenanceMode);
    }

    /// <summary>
    /// Tasks are the current work items (new or in progress), processes the work definitions that
    /// are not deleted; "in work" counts the items being executed and their work definitions.
    /// </summary>
    public async Task<MaintenanceStatus?> GetMaintenanceStatusAsync()
    {
        var settings = await GetAllSettingsAsync();
        var currentStatuses = WorkItemStatuses.CurrentItems;
        var workingStatuses = WorkItemStatuses.WorkingStatuses;

        return await _databaseFactory.RunInTransactionAsync(async db => new MaintenanceStatus
        {
            Mode = await GetMaintenanceModeAsync(),
            TaskCount = await db.FindAll<WorkItem>(w => currentStatuses.Contains(w.WorkStatus)).CountAsync(),
            TaskInWorkCount = await db.FindAll<WorkItem>(w => workingStatuses.Contains(w.WorkStatus)).CountAsync(),
            AgentsCount = await db.FindAll<Agent>(a => !a.IsDeleted).CountAsync(),
            ConnectedAgentsCount = await db.FindAll<Agent>(a => !a.IsDeleted &&
                                                               (a.State == AgentState.Connected || a.State == AgentState.Working)).CountAsync(),
            ProcessesCount = await db.FindAll<WorkDefinition>(d => !d.IsDeleted).CountAsync(),
            ProcessesInWorkCount = await db.FindAll<WorkItem>(w => workingStatuses.Contains(w.WorkStatus))
                .Select(w => w.WorkDefinitionId).Distinct().CountAsync(),
            StopSoftTask = bool.TryParse(settings.GetValueOrDefault(SettingType.SoftStopTask), out var softStop) && softStop,
            EmergencyStopDelay = int.TryParse(settings.GetValueOrDefault(SettingType.EmergencyStopDelay), out var delay) ? delay : 0
        });
    }

    /// <summary>
    /// Creates the row when it is missing. Values of the settings the credential manager lists as
    /// encrypted are stored encrypted. Returns the value stored before, or null when there was none.
    /// </summary>
    public async Task<string?> UpdateSettingsRecord(SettingType settingType, string value)
    {
        var storedValue = _credentialManager.GetEncryptedSettingTypes().Contains(settingType) && !string.IsNullOrEmpty(value)
            ? await _credentialManager.EncryptDataAsync(value)
            : value;

        return await _databaseFactory.RunInTransactionAsync(async db =>
        {
            var setting = await db.FindAsync<Setting>(s => s.SettingType == settingType);
            var previousValue = setting?.Value;

            if (setting is null)
            {
                db.Insert(new Setting { SettingType = settingType, Value = storedValue });
            }
            else
            {
                setting.Value = storedValue;
                db.Update(setting);
            }

            await db.CommitAsync();
            return previousValue;
        });
    }

    public async Task<string?> GetSettingsRecordAsync(SettingType settingType)
    {
        return (await GetSettingAsync(settingType))?.Value;
    }

    public async Task<Setting?> GetSettingAsync(SettingType settingType)
    {
        return await _databaseFactory.QuerySingleAsync<Setting>(settings =>
            settings.FirstOrDefaultAsync(s => s.SettingType == settingType));
    }

    /// <summary>
    /// The CSV export limit applies only when UseCsvExportRecordsLimit is on; otherwise there is no
    /// limit (int.MaxValue).
    /// </summary>
    public async Task<int> GetCsvExportLimitAsync()
    {
        var settings = await GetAllSettingsAsync();

        if (!bool.TryParse(settings.GetValueOrDefault(SettingType.UseCsvExportRecordsLimit), out var useLimit) || !useLimit)
        {
            return int.MaxValue;
        }

        return int.TryParse(settings.GetValueOrDefault(SettingType.CsvExportRecordsLimit), out var limit) && limit > 0
            ? limit
            : int.MaxValue;
    }

    /// <summary>
    /// Raw stored values of every setting row.
    /// </summary>
    public async Task<Dictionary<SettingType, string>> GetAllSettingsAsync()
    {
        var settings = await _databaseFactory.QueryAsync<Setting, List<Setting>>(query => query.ToListAsync());

        return settings
            .GroupBy(s => s.SettingType)
            .ToDictionary(g => g.Key, g => g.First().Value ?? string.Empty);
    }
}
