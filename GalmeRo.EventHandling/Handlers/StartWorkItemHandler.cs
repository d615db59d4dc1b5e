/*
 * Starts a work item from a work definition when a subscribed event fires. The definition id comes
 * from ActionEntityId. AutoMapper turns the subscription into an EventSubscriptionUpdateRequest,
 * and its ActionParameters become task parameters through GetWorkParameters. The user works
 * service is resolved from a scope created for each call. The returned start status decides
 * whether the call counts as success or failure, and exceptions are logged and returned as a
 * failure.
 */
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using GalmeRo.BusinessLogic.Abstractions.Models.Work;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.SerializationTypes;
using GalmeRo.EventHandling.Abstractions.Models;
using GalmeRo.EventHandling.Abstractions.Services;
using GalmeRo.EventHandling.Contracts.Models;

namespace GalmeRo.EventHandling.Handlers;

/// <summary>
/// Handler for starting work items
/// ActionEntityId is the work definition id
/// HandlerConfiguration contains optional parameters to pass to the work
/// </summary>
public class StartWorkItemHandler : EventHandlerBase
{
    private readonly IServiceProvider _serviceProvider;
    private readonly IMapper _mapper;

    /// <summary>
    /// Neither dependency is null-checked here, unlike the logger, which the base constructor
    /// checks.
    /// </summary>
    public StartWorkItemHandler(IServiceProvider serviceProvider, ILogger<StartWorkItemHandler> logger, IMapper mapper) : base(logger)
    {
        _serviceProvider = serviceProvider;
        _mapper = mapper;
    }

    protected override async Task<EventHandlerResult> ExecuteHandlerAsync(
        EventLogModelEdit eventLog,
        EventSubscriptionModelEdit subscription,
        CancellationToken cancellationToken)
    {
        // The id is parsed from ActionEntityId, not from HandlerConfiguration, so "7" starts
        // definition 7 and a non-numeric value fails before any scope is made.
        if (!long.TryParse(subscription.ActionEntityId, out var workDefinitionId))
        {
            return EventHandlerResult.FailureResult("workDefinitionId is required in handler configuration");
        }

        try
        {
            using var scope = _serviceProvider.CreateScope();
            var userWorksService = scope.ServiceProvider.GetRequiredService<IUserWorksService>();

            Logger.LogInformation(
                "Starting work item for WorkDefinition {WorkDefinitionId} for event {EventLogId}",
                workDefinitionId, eventLog.Id);

            // The mapped request is used only for its ActionParameters; eventLog supplies nothing
            // to the launch but its Id in logs.
            var request = _mapper.Map<EventSubscriptionUpdateRequest>(subscription);
            
            // Work is launched as Manually with resource validation on.
            var result = await userWorksService.StartWorkAsync(
                new WorkLaunchModel
                {
                    WorkDefinitionId = workDefinitionId,
                    StartType = StartType.Manually,
                    ValidateResources = true,
                    SentParameters = GetWorkParameters(request.ActionParameters)
                }, cancellationToken);

            // AddedToQueue also counts as success; every other status is returned as a
            // failure carrying that status.
            if (result.WorkItemStartStatus == WorkItemStartStatus.Success || result.WorkItemStartStatus == WorkItemStartStatus.AddedToQueue)
            {
                // The message names the new WorkItemId, but the reported entity is the work
                // definition id with "WorkDefinition".
                return EventHandlerResult.SuccessResult(
                    $"WorkItem {result.WorkItemId} for WorkDefinition {workDefinitionId} started successfully",
                    workDefinitionId,
                    "WorkDefinition");
            }

            // The status enum's name goes into the message so the caller can see which status
            // stopped the start.
            return EventHandlerResult.FailureResult(
                $"Failed to start work item for WorkDefinition {workDefinitionId}. Status: {result.WorkItemStartStatus}");
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Failed to start work item for WorkDefinition {WorkDefinitionId} for event {EventLogId}", workDefinitionId, eventLog.Id);
            return EventHandlerResult.FailureResult($"Failed to start work item: {ex.Message}");
        }
    }

    /// <summary>
    /// Builds the launch parameters. A null list yields an empty TaskParameters list, never null.
    /// Every parameter is sent with DataType "Text" whatever its own type, and RpaParameterId
    /// travels as DelayLoadedDataId. For example, Name "count" with value "5" becomes Name "count",
    /// DataType "Text", Value "5".
    /// </summary>
    private static ParamsForSend GetWorkParameters(List<EventActionParameterModel> actionParameters)
    {
        var list = new List<ComplexTaskParameters>();
        if (actionParameters != null)
        {
            foreach (var actionParameter in actionParameters)
            {
                list.Add(
                    new ComplexTaskParameters
                    {
                        Name = actionParameter.Name,
                        DataType = "Text",
                        Value = actionParameter.ParameterValue,
                        DelayLoadedDataId = actionParameter.RpaParameterId
                    });
            }
        }

        return new ParamsForSend { TaskParameters = list };
    }
}
