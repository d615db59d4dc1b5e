/*
 * Finds the workflows currently waiting in a confirmation activity, turns each waiting state into
 * a confirmation request, asks the confirmation service for the answers already received and
 * publishes one ready-to-resume message per answer on the internal event observable. The sender
 * mail account of each request is read from the activity parameters stored in the waiting state's
 * payload. DisallowConcurrentExecution keeps Quartz from starting a second run of this job while
 * one is still going.
 */
using GalmeRo.BusinessLogic.Abstractions.Models;
using GalmeRo.BusinessLogic.Abstractions.QuartzAbstractions;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.EventHandling.Abstractions.Models.Messages;
using GalmeRo.EventHandling.Abstractions.Services.Internal;
using GalmeRo.Workflows.Activities;
using GalmeRo.Workflows.Contracts.Extensions;
using GalmeRo.Workflows.Contracts.Models.Parameters;
using GalmeRo.Workflows.Core.Data.Serializers;
using GalmeRo.Workflows.Core.Workflows;
using Master.Common;
using Microsoft.Extensions.Logging;
using Quartz;

namespace GalmeRo.BusinessLogic.QuartzJobs.BackgroundJobs;

/// <summary>
/// Reads the answers to the confirmation requests that workflows wait for (replies in the inbox of the
/// sender mail account) and publishes a ready-to-resume message for each one, carrying the chosen answer.
/// </summary>
[DisallowConcurrentExecution]
public class CheckConfirmationResponsesJob : MasterJob<CheckConfirmationResponsesJob>
{
	/// <summary>
	/// This single key is passed to the base job, and Quartz applies DisallowConcurrentExecution to
	/// it.
	/// </summary>
	public static readonly JobKey Key = new("CheckConfirmationResponsesJob", "masterServices");

	private readonly IWorkflowAwaitingStateService _awaitingStateService;
	private readonly IConfirmationService _confirmationService;
	private readonly InternalEventObservable<WorkflowReadyToResumeMessage> _readyToResumeObservable;

	public CheckConfirmationResponsesJob(IWorkflowAwaitingStateService awaitingStateService, IConfirmationService confirmationService,
		InternalEventObservable<WorkflowReadyToResumeMessage> readyToResumeObservable, IDateTimeProvider dateTimeProvider,
		ILogger<CheckConfirmationResponsesJob> logger) : base(Key, logger, dateTimeProvider)
	{
		_awaitingStateService = awaitingStateService;
		_confirmationService = confirmationService;
		_readyToResumeObservable = readyToResumeObservable;
	}

	public override async Task Execute(IJobExecutionContext context)
	{
		await base.Execute(context);

		// States without an ActivityId are dropped, which is what lets ActivityId!.Value below
		// read the value. MailAccountId stays null when the payload has no "SenderMailAccountId"
		// selector parameter or its value is empty.
		var requests = (await _awaitingStateService.ListCurrentAwaitingStatesAsync(typeof(ConfirmationActivity).FullName))
			.Where(x => x.ActivityId.HasValue)
			.Select(x => new ConfirmationPathRequest
			{
				WorkflowSchemaId = x.WorkflowSchemaId,
				WorkflowInstanceId = x.WorkflowInstanceId,
				ActivityId = x.ActivityId!.Value,
				MailAccountId = ActivityParametersSerializer.Deserialize(x.Payload)
					.GetParameter<ActivityParameter.SelectorParameter<SelectorData.LongData>>("SenderMailAccountId")?.Value?.Value
			})
			.ToList();

		// Returning here skips the confirmation service call when no workflow is waiting.
		if (requests.Count == 0)
			return;

		// Each answer is published on its own, so a failed publish is logged and the loop moves on
		// to the next answer instead of ending the run.
		foreach (var response in await _confirmationService.GetConfirmationResponsesAsync(requests, context.CancellationToken))
		{
			try
			{
				await _readyToResumeObservable.PublishAsync(new WorkflowReadyToResumeMessage(
					response.WorkflowSchemaId, response.WorkflowInstanceId, response.ActivityId, response.Path!));
			}
			catch (Exception e)
			{
				_logger.LogError(e, "The workflow {InstanceId} could not be resumed with the confirmation answer", response.WorkflowInstanceId);
			}
		}
	}
}
