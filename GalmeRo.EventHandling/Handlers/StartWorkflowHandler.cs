/*
 * Runs a workflow schema when a subscribed event fires. The schema id comes from ActionEntityId.
 * AutoMapper turns the subscription into an EventSubscriptionUpdateRequest, and
 * ToWorkflowParameter converts each of its ActionParameters into a typed ActivityParameter. The
 * workflow list service, resolved from a scope created for each call, then starts the run with the
 * FromDataStorage start type. Success reports the schema id and "WorkflowSchema"; exceptions are
 * logged and returned as a failure.
 */
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.EventHandling.Abstractions.Models;
using GalmeRo.EventHandling.Abstractions.Services;
using GalmeRo.EventHandling.Contracts.Models;
using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Contracts.Models.Parameters;

namespace GalmeRo.EventHandling.Handlers;

/// <summary>
/// Handler for starting workflows
/// ActionEntityId is the workflow schema id
/// HandlerConfiguration contains optional parameters to pass to the workflow
/// </summary>
public class StartWorkflowHandler : EventHandlerBase
{
    private readonly IServiceProvider _serviceProvider;
    private readonly IMapper _mapper;

    public StartWorkflowHandler(
        IServiceProvider serviceProvider,
        ILogger<StartWorkflowHandler> logger,
        IMapper mapper) : base(logger)
    {
        _serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
        _mapper = mapper;
    }

    protected override async Task<EventHandlerResult> ExecuteHandlerAsync(
        EventLogModelEdit eventLog,
        EventSubscriptionModelEdit subscription,
        CancellationToken cancellationToken)
    {
        // ActionEntityId must parse as a long; a non-numeric value fails before any service is
        // resolved.
        if (!long.TryParse(subscription.ActionEntityId, out var workflowSchemaId))
        {
            return EventHandlerResult.FailureResult("WorkflowSchemaId is required in handler configuration");
        }

        try
        {
            // The scope lasts only for this call, and the workflow service is disposed with it.
            using var scope = _serviceProvider.CreateScope();
            var workflowListService = scope.ServiceProvider.GetRequiredService<IWorkflowListService>();

            Logger.LogInformation(
                "Starting workflow {WorkflowSchemaId} with start type {StartType} for event {EventLogId}",
                workflowSchemaId, WorkflowStartTypes.FromDataStorage, eventLog.Id);
            // Only ActionParameters is read from the mapped request.
            var request = _mapper.Map<EventSubscriptionUpdateRequest>(subscription);
            // Parameters are passed in their configured order, each converted on its own.
            await workflowListService.RunWorkflowAsync(
                workflowSchemaId,
                WorkflowStartTypes.FromDataStorage,
                request.ActionParameters.Select(ToWorkflowParameter).ToList(),
                cancellationToken);

            // The result reports the schema id with "WorkflowSchema" as the affected entity.
            return EventHandlerResult.SuccessResult(
                $"Workflow {workflowSchemaId} started successfully",
                workflowSchemaId,
                "WorkflowSchema");
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Failed to start workflow {WorkflowSchemaId} for event {EventLogId}", workflowSchemaId, eventLog.Id);
            return EventHandlerResult.FailureResult($"Failed to start workflow: {ex.Message}");
        }
    }

    /// <summary>
    /// Picks the parameter class from Type, but only when the value parses. A failed parse drops to
    /// the text case instead of throwing. Every branch maps a null Name to an empty string and
    /// passes false as the second constructor argument.
    /// </summary>
    private static ActivityParameter ToWorkflowParameter(EventActionParameterModel actionParameter)
    {
        switch (actionParameter.Type)
        {
            // "Number" is parsed as a 32-bit int, so "42" gives 42, while "4.5" or "3000000000"
            // fails and is sent as text.
            case "Number" when int.TryParse(actionParameter.ParameterValue, out var intValue):
                return new ActivityParameter.PlainNumberParameter(actionParameter.Name ?? string.Empty, false)
                {
                    Value = intValue
                };

            // bool.TryParse accepts "true" or "False" in any case, while "1" or "yes" becomes
            // text.
            case "Bool" when bool.TryParse(actionParameter.ParameterValue, out var boolValue):
                return new ActivityParameter.BooleanParameter(actionParameter.Name ?? string.Empty, false)
                {
                    Value = boolValue
                };

            // The value must match year-month-day, 'T', then hours, minutes and seconds with
            // exactly three fraction digits. A value without milliseconds or with a trailing Z
            // fails and becomes text.
            case "DateTime" when DateTime.TryParseExact(actionParameter.ParameterValue, "yyyy-MM-ddTHH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var dateTimeValue):
                return new ActivityParameter.DateTimeParameter(actionParameter.Name ?? string.Empty, false)
                {
                    Value = dateTimeValue
                };

            // This case covers unknown or null Type and every failed parse; the raw string is
            // sent, even when it is null.
            default:
                return new ActivityParameter.PlainTextParameter(actionParameter.Name ?? string.Empty, false)
                {
                    Value = actionParameter.ParameterValue
                };
        }
    }
}
