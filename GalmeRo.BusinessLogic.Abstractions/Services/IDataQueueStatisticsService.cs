/*
 * One nullable summary statistics query per data queue, with an optional Period that defaults to
 * null.
 */
using GalmeRo.BusinessLogic.Abstractions.Models.DataQueues;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Abstractions.Services;

public interface IDataQueueStatisticsService
{
    Task<DataQueueSummaryStatistics?> GetStatisticsByDataQueueAsync(long dataQueueId, Period? period = null);
}
