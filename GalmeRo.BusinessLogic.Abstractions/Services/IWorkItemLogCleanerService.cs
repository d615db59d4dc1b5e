/*
 * Computes log statistics from cleaner settings, deletes a given count of logs, and reports a
 * nullable deletion time.
 */
using GalmeRo.BusinessLogic.Abstractions.Models.Cleaner;

namespace GalmeRo.BusinessLogic.Abstractions.Services
{
    public interface IWorkItemLogCleanerService
    {
        Task<LogsStatistic?> GetLogsStatisticAsync(CleanerSettings settings);
        Task CleanAsync(int deleteLogsCount);
        Task<DateTime?> GetLogsDeletionTimeAsync();
    }
}
