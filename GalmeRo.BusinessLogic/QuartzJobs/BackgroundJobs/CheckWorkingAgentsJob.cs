/*
 * Finds connected agents with no pending action and passes a cutoff time 15 minutes before now. It
 * asks diagnostics for each agent's live state. When an agent reports Idle but the database still
 * holds a work item as in progress or disconnected for it, that item is finished as Succeed.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using GalmeRo.BusinessLogic.Abstractions.QuartzAbstractions;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Abstractions.Models.Work;
using GalmeRo.Common.Common;
using GalmeRo.Common.Extensions;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using EVVIVIO.RPA.Contracts.SignalR.Constant;
using Quartz;
using Master.Common;

namespace GalmeRo.BusinessLogic.QuartzJobs.BackgroundJobs;

[DisallowConcurrentExecution]
public class CheckWorkingAgentsJob : MasterJob<CheckWorkingAgentsJob>
{
	public static readonly JobKey Key = new("CheckWorkingAgentsJob", "masterServices");

	/// <summary>
	/// Public, so the same 15-minute value is visible outside the job.
	/// </summary>
	public const int TimeoutMinutes = 15;
	private readonly IMasterDatabaseFactory _dbFactory;
	private readonly IAgentsService _agentsService;
	private readonly IAgentDiagnosticsService _agentDiagnosticsService;
	private readonly IWorkService _workService;

	public CheckWorkingAgentsJob(IMasterDatabaseFactory dbFactory, IAgentsService agentsService, IAgentDiagnosticsService agentDiagnosticsService, IWorkService workService, ILogger<CheckWorkingAgentsJob> logger, IDateTimeProvider dateTimeProvider) :
		base(Key, logger, dateTimeProvider)
	{
		_dbFactory = dbFactory;
		_agentsService = agentsService;
		_agentDiagnosticsService = agentDiagnosticsService;
		_workService = workService;
	}

	public override async Task Execute(IJobExecutionContext context)
	{
		await base.Execute(context);
		// For example, at 12:00 the cutoff passed is 11:45.
		var agents = await _agentsService.GetListAsync(AgentState.Connected, AgentAction.None, _dateTimeProvider.Now.AddMinutes(-TimeoutMinutes));
		foreach (Agent agent in agents)
		{
			var agentState = await _agentDiagnosticsService.GetAgentStateAsync(agent);
			// The property pattern is false when diagnostics return null, so agents with no known
			// state are skipped.
			if (agentState is { State: LifeState.Idle })
			{
				WorkItem? processItem = await GetProcessingItemByAgentAsync(agent);

				if (processItem != null)
				{
					// The item is finished as Succeed, with no error, and a message records the
					// reason.
					await _workService.FinishWorkAsync(new WorkItemFinishModel(processItem.Id, WorkStatus.Succeed, null, "Agent lifestate is Idle"));
				}
			}
		}
	}

	/// <summary>
	/// Returns an item only if it is the agent's current item and is assigned to the same agent. A
	/// mismatch between these two links gives null.
	/// </summary>
	private async Task<WorkItem?> GetProcessingItemByAgentAsync(Agent agent)
	{
		return await _dbFactory.QueryAsync(async q =>
		{
			return await q
				.Where(workItem => workItem.Id == agent.CurrentWorkItemId
						   && workItem.AgentId == agent.Id
						   && (workItem.WorkStatus == WorkStatus.InProgress || workItem.WorkStatus == WorkStatus.Disconnected))
				.FirstOrDefaultAsync();
		}, QueryInclude<WorkItem>.Empty());
	}
}
