/*
 * Reads and writes settings keyed by SettingType, and switches between normal, emergency and
 * maintenance modes. Of the three mode switches, only the maintenance one takes parameters. A
 * setting can be read as a raw string or as a Setting entity.
 */
using Microsoft.AspNetCore.Http;

using GalmeRo.BusinessLogic.Abstractions.Models.Settings;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Abstractions.Services
{
    public interface ISettingsService
    {
        Task<MaintenanceMode> GetMaintenanceModeAsync();
        Task NormalModeProcessStartAsync();
        Task EmergencyModeProcessStartAsync();
        Task MaintenanceModeProcessStartAsync(MaintenanceModeParams maintenanceModeParams);
        Task<MaintenanceStatus?> GetMaintenanceStatusAsync();
        Task<string?> UpdateSettingsRecord(SettingType settingType, string value);
        Task<string?> GetSettingsRecordAsync(SettingType settingType);
        Task<Setting?> GetSettingAsync(SettingType settingType);
        Task SetMaintenanceModeAsync(MaintenanceMode mode);
        Task<int> GetCsvExportLimitAsync();
        /// <summary>
        /// Returns every stored setting in one call, as a map from SettingType to its string value.
        /// </summary>
        Task<Dictionary<SettingType, string>> GetAllSettingsAsync();
    }
}
