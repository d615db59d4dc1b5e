/*
 * Marks data queue items as TimedOut inside one transaction on each scheduled run. Items still New
 * are timed out once their own deadline has passed. Items in Processing are checked against two
 * limits: their queue's own limit, and a global limit read from settings. Both passes share one
 * database context and one commit. Concurrent runs are disallowed, so two runs never update the
 * same items at once.
 */
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Abstractions.QuartzAbstractions;
using GalmeRo.Common.Common;
using GalmeRo.Common.Extensions;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Quartz;
using Master.Common;

namespace GalmeRo.BusinessLogic.QuartzJobs.BackgroundJobs;

[DisallowConcurrentExecution]
public class CheckQueueItemsTimeOutJob : MasterJob<CheckQueueItemsTimeOutJob>
{
	public static readonly JobKey Key = new("CheckQueueItemsTimeOutJob", "masterServices");
	/// <summary>
	/// Fallback in minutes (24 hours), used when the setting exists but its value is not positive.
	/// </summary>
	private const int DefaultMaxExecutionTimeInMinutes = 1440;

	private readonly IMasterDatabaseFactory _databaseFactory;
	private readonly ISettingsService _settingsService;

	public CheckQueueItemsTimeOutJob(IMasterDatabaseFactory databaseFactory, ISettingsService settingsService, IDateTimeProvider dateTimeProvider, ILogger<CheckQueueItemsTimeOutJob> logger) : base(Key, logger, dateTimeProvider)
	{
		_databaseFactory = databaseFactory;
		_settingsService = settingsService;
	}

	public override async Task Execute(IJobExecutionContext context)
	{
		await base.Execute(context);
		int ? maxExecutionTimeInMinutes = await GetMaxExecutionTimeInMinutes();

		// Both passes only call Update on the context, and the single commit after them stores all
		// the changes together.
		await _databaseFactory.RunInTransactionAsync(async db =>
		{
			await  UpdateNewItemsAsync(db);
			await UpdateProcessingItemsAsync(db, maxExecutionTimeInMinutes);

			await db.CommitAsync();
		});
	}

	/// <summary>
	/// Returns null when the setting is missing, which turns off the global limit. A positive value
	/// is multiplied by 60: a setting of 2 gives 120 minutes. Zero or a negative value gives 1440.
	/// </summary>
	private async Task<int?> GetMaxExecutionTimeInMinutes()
	{
		var setting =  await _settingsService.GetSettingAsync(SettingType.MaxQueueItemExecutionTime);
		if (setting == null)
			return null;

		var value = setting.ToInt();
		return value > 0 ? value * 60 : DefaultMaxExecutionTimeInMinutes;
	}

	private async Task UpdateNewItemsAsync(IMasterDataBase db)
	{
		var now = _dateTimeProvider.Now;
		// Items with no DeadlineDate never time out here.
		var items = await db.FindAll<DataQueueItem>(w => w.Status == QueueItemStatus.New && w.DeadlineDate != null && w.DeadlineDate < now)
			.ToArrayAsync();

		foreach (DataQueueItem item in items)
		{
			item.SetFinalizationData(QueueItemStatus.TimedOut, now);
			db.Update(item);
		}
	}
	/// <summary>
	/// A queue's MaxExecutionTime counts from ProcessStartTime, while the global limit counts from
	/// CreationTime; the earlier of the two timeouts wins.
	/// </summary>
	private async Task UpdateProcessingItemsAsync(IMasterDataBase db, int? maxExecutionTimeInMinutes)
	{
		var now = _dateTimeProvider.Now;
		var itemsWithQueue = await db.FindAll<DataQueueItem>(w => w.Status == QueueItemStatus.Processing && w.ProcessStartTime != null)
				.ToArrayAsync();

		var grouped = itemsWithQueue.GroupBy(g => g.Queue);
		foreach (var itemsGroup in grouped)
		{
			// With no global limit and no queue limit there is nothing to compare against. This
			// check also ensures that the null-forgiving Value below is only reached when a global
			// limit is set.
			if (!maxExecutionTimeInMinutes.HasValue && itemsGroup.Key.MaxExecutionTime == 0)
				continue;

			foreach (DataQueueItem item in itemsGroup)
			{
				var itemTimeOut = itemsGroup.Key.MaxExecutionTime == 0
					? item.CreationTime.AddMinutes(maxExecutionTimeInMinutes!.Value)
					: item.ProcessStartTime!.Value.AddMinutes(itemsGroup.Key.MaxExecutionTime);

				if (maxExecutionTimeInMinutes.HasValue)
				{
					// Example: created at 10:00, started at 10:30, queue limit 60, global limit
					// 120. The queue timeout is 11:30 and the global one is 12:00, so 11:30 is
					// kept.
					DateTime masterTimeOut = item.CreationTime.AddMinutes(maxExecutionTimeInMinutes.Value);
					if (masterTimeOut < itemTimeOut)
						itemTimeOut = masterTimeOut;
				}

				if (itemTimeOut < now)
				{
					item.SetFinalizationData(QueueItemStatus.TimedOut, now);
					db.Update(item);
				}
			}
		}
	}
}
