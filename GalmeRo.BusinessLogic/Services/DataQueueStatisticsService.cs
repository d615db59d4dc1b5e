/*
 * Builds summary statistics for one data queue by running a chain of count and average queries
 * over its items inside one database callback. A base query filtered to the queue feeds three
 * groups. Current pending and in-process counts have no time limit. The "today" figures are cut at
 * the Day period start. The totals are cut at the optional period start, or cover all time when it
 * is null. Duration averages use only processed items with a recorded value, rounded to one
 * decimal, and every result is packed positionally into one summary record.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using GalmeRo.BusinessLogic.Abstractions;
using GalmeRo.BusinessLogic.Abstractions.Models.DataQueues;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Specifications;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using Master.Common;

namespace GalmeRo.BusinessLogic.Services;

public class DataQueueStatisticsService : IDataQueueStatisticsService
{
    private readonly IMasterDatabaseFactory _masterDatabaseFactory;
    /// <summary>
    /// Passed to the helper that turns a period into a start date, so both the "today" and period
    /// windows follow this provider's clock.
    /// </summary>
    private readonly IDateTimeProvider _dateTimeProvider;

    public DataQueueStatisticsService(
        IMasterDatabaseFactory masterDatabaseFactory,
        IDateTimeProvider dateTimeProvider
    )
    {
        _masterDatabaseFactory = masterDatabaseFactory;
        _dateTimeProvider = dateTimeProvider;
    }

    public async Task<DataQueueSummaryStatistics?> GetStatisticsByDataQueueAsync(
        long dataQueueId,
        Period? period = null
    )
    {
        // All queries run inside this one callback over the item set, and the record it builds is
        // returned as is.
        return await _masterDatabaseFactory.QuerySingleAsync<DataQueueItem, DataQueueSummaryStatistics>(
            async items =>
            {
                // Every later query composes on this filter, so no figure can include items from
                // another queue.
                var baseQuery = items.Where(i => i.DataQueueId == dataQueueId);
                // These two counts ignore both the "today" window and the period, so they describe
                // the queue's current state.
                var pendingCount = await baseQuery.CountAsync(i => i.Status == QueueItemStatus.New);
                var inProcessCount = await baseQuery.CountAsync(i => i.Status == QueueItemStatus.Processing);
                // "Today" means items created since the start date the helper gives for
                // Period.Day, not items consumed today; completion time is not checked.
                var consumedTodayItems = baseQuery.Where(i => i.CreationTime >= PeriodTargetDateHelper.ToStartDate(Period.Day, _dateTimeProvider));
                // Counts only processed items with the SLA flag set; items with an error type but
                // another status are not included.
                var consumedTodayFailed = await consumedTodayItems.CountAsync(i => i.Status == QueueItemStatus.Processed && i.SlaTotalFailed);

                var consumedTodayWithDuration = consumedTodayItems.Where(i => i.Status == QueueItemStatus.Processed && i.DurationTotal != null);
                double consumedTodayDurationTotalAvg = 0;
                // AverageAsync over an empty set of non-nullable values throws, so AnyAsync guards
                // it and the value stays 0. With durations 10, 11 and 11, the mean 10.666 is
                // rounded to 10.7.
                if (await consumedTodayWithDuration.AnyAsync())
                    consumedTodayDurationTotalAvg = Math.Round(await consumedTodayWithDuration.AverageAsync(i => i.DurationTotal!.Value), 1);

                var consumedTodayWithDurationProcess = consumedTodayItems.Where(i => i.DurationProcess != null && i.Status == QueueItemStatus.Processed);
                double consumedTodayDurationProcessAvg = 0;
                if (await consumedTodayWithDurationProcess.AnyAsync())
                    consumedTodayDurationProcessAvg = Math.Round(await consumedTodayWithDurationProcess.AverageAsync(i => i.DurationProcess!.Value), 1);

                // Starting from the base query means a null period leaves the totals unbounded in
                // time.
                var query = baseQuery;
                if (period.HasValue)
                    query = query.Where(i => i.CreationTime >= PeriodTargetDateHelper.ToStartDate(period.Value, _dateTimeProvider));

                // Each count is a separate query awaited before the next one starts.
                var totalConsumed = await query.CountAsync(i => i.Status == QueueItemStatus.Processed);
                // These two counts match on ErrorType alone, whatever the status, so they can
                // overlap the status-based counts.
                var totalConsumedFailedWithBusinessException = await query.CountAsync(i => i.ErrorType == QueueItemErrorType.Business);
                var totalConsumedFailedWithApplicationException = await query.CountAsync(i => i.ErrorType == QueueItemErrorType.Technical);
                var totalDeleted = await query.CountAsync(i => i.Status == QueueItemStatus.Canceled);
                // TimedOut and Retried items are both reported as retries.
                var totalRetried = await query.CountAsync(i => i.Status == QueueItemStatus.TimedOut || i.Status == QueueItemStatus.Retried);
                var totalSlaFailed = await query.CountAsync(i => i.Status == QueueItemStatus.Processed && i.SlaTotalFailed);

                var totalWithDuration = query.Where(i => i.Status == QueueItemStatus.Processed && i.DurationTotal != null);
                double durationTotalAvg = 0;
                if (await totalWithDuration.AnyAsync())
                    durationTotalAvg = Math.Round(await totalWithDuration.AverageAsync(i => i.DurationTotal!.Value), 1);

                var totalWithDurationProcess = query.Where(i => i.DurationProcess != null && i.Status == QueueItemStatus.Processed);
                double durationProcessAvg = 0;
                if (await totalWithDurationProcess.AnyAsync())
                    durationProcessAvg = Math.Round(await totalWithDurationProcess.AverageAsync(i => i.DurationProcess!.Value), 1);

                // Arguments bind by position, so swapping two of the same type would still compile
                // but would mislabel the figures.
                return new DataQueueSummaryStatistics(
                    pendingCount, inProcessCount, consumedTodayFailed, consumedTodayDurationTotalAvg,
                    consumedTodayDurationProcessAvg,
                    totalConsumed, totalConsumedFailedWithBusinessException, totalConsumedFailedWithApplicationException, totalRetried,
                    totalDeleted, totalSlaFailed, durationTotalAvg,
                    durationProcessAvg
                );
            }
        );
    }
}
