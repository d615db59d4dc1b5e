/*
 * Reads, updates and deletes saved table settings by list name or integer id, and stores a user's
 * auto-refresh flag for each list.
 */
using GalmeRo.Common.Identity;
using GalmeRo.Common.Models.Entities;
using System.Threading.Tasks;

namespace GalmeRo.Common.Services.Abstractions;

public interface ITableSettingsService
{
    Task UpdateTimerStatusAsync(string listName, bool autoRefreshEnabled, IMasterUser user);

    Task<TableSettings> ListTableSettingsAsync(string listName);

    Task UpdateTableSettingsAsync(TableSettings newTableSettings);

    Task DeleteTableSettingsAsync(int id);

    Task ResetSuccessPeriodAsync();
}
