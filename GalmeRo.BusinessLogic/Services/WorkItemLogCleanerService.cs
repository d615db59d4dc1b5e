/*
 * Reports how many work item logs a cleaning would touch, deletes a given number of the oldest
 * logs inside a transaction, and reads the cut-off date of the last completed history clean.
 * GetLogs turns CleanerSettings into the set of logs that both the statistic and the caller's
 * later delete count are based on. CleanAsync picks between a raw SQL delete and an ordered
 * ExecuteDelete depending on what share of the table is being removed.
 */
using System.Linq.Expressions;
using System.Text.Json;
using GalmeRo.BusinessLogic.Abstractions.Models.Cleaner;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Infrastructure;
using GalmeRo.Infrastructure.EntityFramework.SqlRawQueries;
using Microsoft.EntityFrameworkCore;

namespace GalmeRo.BusinessLogic.Services;

public class WorkItemLogCleanerService : IWorkItemLogCleanerService
{
    private readonly IMasterDatabaseFactory _databaseFactory;

    public WorkItemLogCleanerService(IMasterDatabaseFactory databaseFactory)
    {
        _databaseFactory = databaseFactory;
    }


    public async Task<LogsStatistic> GetLogsStatisticAsync(CleanerSettings settings)
    {
        return await _databaseFactory.QueryAsync<WorkItemLog, LogsStatistic>(async items =>
        {
            var logs = GetLogs(items, settings);
            var count = await logs.CountAsync();

            DateTime? minDate = null;

            if (count > 0)
            {
                var minimum = await logs.MaxAsync(log => log.Time);
                // SpecifyKind only relabels the stored value as UTC and does not shift it.
                minDate = DateTime.SpecifyKind(minimum, DateTimeKind.Utc);
            }

            return new LogsStatistic(count, minDate);
        });
    }

    public async Task CleanAsync(int deleteLogsCount)
    {
        await _databaseFactory.RunInTransactionAsync(async database =>
        {
            var totalCount = await _databaseFactory.CountAsync<WorkItemLog>(l => true);
            // Example: 400 of 1000 logs gives 0.4 and takes the raw SQL path, while 200 of 1000
            // gives 0.2 and takes the ordered delete; with an empty table and a positive count the
            // double division yields infinity, so the raw path runs.
            if ((double)deleteLogsCount / totalCount > 0.3)
            {
                await database.ExecuteSqlRawQueryAsync(
                    new DeleteWorkItemLogsSqlParameters(deleteLogsCount)
                );
            } else {
                // Oldest entries by Time go first, so the delete removes exactly deleteLogsCount
                // of the earliest logs.
                var sortedWorkItemLog = (IQueryable<WorkItemLog> logs) =>
                    logs.OrderBy(l => l.Time).Take(deleteLogsCount);
                await database.ExecuteDeleteAsync(sortedWorkItemLog);
            }
            // Nothing is persisted unless this commit runs after either delete branch.
            await database.CommitAsync();
        });
    }

    public async Task<DateTime?> GetLogsDeletionTimeAsync()
    {
        return await _databaseFactory.QueryAsync<BackgroundProcess, DateTime?>(async items =>
        {
            // The highest Id is taken as the most recent completed history clean.
            var process = await items.Where(p => p.Action == BackgroundAction.TaskHistoryClean && p.State == BackgroundProcessState.Completed)
                .OrderBy(p => p.Id).LastOrDefaultAsync();

            // Returns null when no clean has completed, or when the stored settings JSON
            // deserializes to null.
            return process is null
                ? null
                : JsonSerializer.Deserialize<CleanerSettings>(process.Settings)?.DateTo;
        });
    }

    /// <summary>
    /// A positive LogsCount wins over DateTo and takes the first logs by Id rather than by Time;
    /// DateTo keeps logs strictly earlier than it; null settings or neither value select every log.
    /// </summary>
    IQueryable<WorkItemLog> GetLogs(IQueryable<WorkItemLog> items, CleanerSettings settings)
    {
        return settings is not null
            ? settings.LogsCount > 0
                ? items.OrderBy(p => p.Id).Take(settings.LogsCount)
                : settings.DateTo.HasValue
                    ? items.Where(p => p.Time < settings.DateTo!.Value)
                    : items
            : items;
    }
}
