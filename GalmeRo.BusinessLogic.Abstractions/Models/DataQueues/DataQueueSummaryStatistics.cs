/*
 * Summary counts and averages for a queue, split between all-time, day-period and selected-period
 * figures. Error counts are split into business, technical, timeout and canceled.
 */
namespace GalmeRo.BusinessLogic.Abstractions.Models.DataQueues;

public record DataQueueSummaryStatistics(int NewCountAllPeriod, int ProcessingCountAllPeriod, int SlaTotalFailedCountDayPeriod,
										 double AverageTimeInQueueDayPeriod, double AverageProcessingTimeDayPeriod, int ProcessedCountForPeriod,
										 int BusinessErrorCountForPeriod, int TechnicalErrorCountForPeriod, int TimeoutCountForPeriod,
										 int CanceledCountForPeriod, int SlaTotalFailedCountForPeriod, double AverageTimeInQueueForPeriod,
										 double AverageProcessingTimeForPeriod);
