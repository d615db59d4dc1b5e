/*
 * Asks the system service to run a garbage collection on each scheduled run. Unlike the other jobs
 * it is not marked to disallow concurrent execution.
 */
using Microsoft.Extensions.Logging;
using GalmeRo.BusinessLogic.Abstractions.Services;
using Quartz;
using GalmeRo.Common.Common;
using GalmeRo.BusinessLogic.Abstractions.QuartzAbstractions;
using Master.Common;

namespace GalmeRo.BusinessLogic.QuartzJobs.BackgroundJobs;

public sealed class CleanUpMemoryJob : MasterJob<CleanUpMemoryJob>
{
	public static readonly JobKey Key = new("CleanUpMemoryJob", "masterServices");
	private readonly ISystemService _systemService;

	public CleanUpMemoryJob(ISystemService systemService, ILogger<CleanUpMemoryJob> logger, IDateTimeProvider dateTimeProvider) : base(Key, logger, dateTimeProvider)
	{
		_systemService = systemService;
	}

	public override async Task Execute(IJobExecutionContext context)
	{
		await base.Execute(context);
		// The call is synchronous and is not awaited, so the job completes as soon as the request
		// returns.
		_systemService.RequestGCCollect();
	}
}
