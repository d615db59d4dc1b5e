/*
 * Runs two work-item cleanups in turn: first it finishes timed-out items through the work service,
 * then it finishes items whose definition was deleted. Each service does its own work, and the
 * second call starts only after the first one completes.
 */
using Microsoft.Extensions.Logging;
using GalmeRo.Common.Infrastructure;
using GalmeRo.BusinessLogic.Abstractions.QuartzAbstractions;
using GalmeRo.BusinessLogic.Abstractions.Services;
using Quartz;
using Master.Common;

namespace GalmeRo.BusinessLogic.QuartzJobs.BackgroundJobs;

[DisallowConcurrentExecution]
public class CheckWorkItemsValidityJob : MasterJob<CheckWorkItemsValidityJob>
{
	public static readonly JobKey Key = new("CheckWorkItemsValidityJob", "masterServices");
	private readonly IWorkService _workService;
	private readonly IWorkItemsService _workItemsService;

	public CheckWorkItemsValidityJob(IWorkService workService, IWorkItemsService workItemsService, IDateTimeProvider dateTimeProvider, ILogger<CheckWorkItemsValidityJob> logger) :
		base(Key, logger, dateTimeProvider)
	{
		_workService = workService;
		_workItemsService = workItemsService;
	}

	public override async Task Execute(IJobExecutionContext context)
	{
		await base.Execute(context);
		await _workService.FinishTimedOutItemsAsync();
		await _workItemsService.FinishItemsWithDeletedDefinitionAsync();
	}
}
