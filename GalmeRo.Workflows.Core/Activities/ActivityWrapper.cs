/*
 * Runs one workflow activity through its implementation and reports each status change as an
 * ActivityStateChangedMessage. ExecuteAsync publishes Started, then Failed, Blocked or Succeed. A
 * Blocking activity also stores an awaiting state. Its payload holds the serialized incoming
 * parameters, with non-empty secure text values encrypted. OnAwaitingCompletedAsync completes that
 * cycle: it deletes the stored awaiting state and publishes Succeed for the same activity.
 */
using GalmeRo.Common.Services.Abstractions;
using GalmeRo.EventHandling.Abstractions.Models.Messages;
using GalmeRo.EventHandling.Abstractions.Services.Internal;
using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Contracts.Models.Activitites;
using GalmeRo.Workflows.Contracts.Models.Parameters;
using GalmeRo.Workflows.Core.Data.Serializers;
using GalmeRo.Workflows.Core.Models.State;
using GalmeRo.Workflows.Core.Workflows;

namespace GalmeRo.Workflows.Core.Activities;

public sealed class ActivityWrapper
{
    private readonly MasterWorkflowContext _workflowContext;
    private readonly List<ActivityParameter> _incomingParameters;
    private readonly InternalEventObservable<ActivityStateChangedMessage> _activityStateEventObservable;
    private readonly IActivityImplementation _implementation;
    private readonly IWorkflowAwaitingStateService _awaitingStateService;
    private readonly IEncryptionService _encryptionService;

    public ActivityWrapper(ActivityModel model,
        IActivityImplementation implementation,
        MasterWorkflowContext workflowContext,
        IWorkflowAwaitingStateService awaitingStateService,
        InternalEventObservable<ActivityStateChangedMessage> activityStateEventObservable,
        IEncryptionService encryptionService)
    {
        _implementation = implementation;
        // Init runs with the model and context before any other field is set, so the
        // implementation is prepared once per wrapper.
        _implementation.Init(model, workflowContext);
        _incomingParameters = model.Parameters;
        _workflowContext = workflowContext;
        _activityStateEventObservable = activityStateEventObservable;
        _awaitingStateService = awaitingStateService;
        _encryptionService = encryptionService;
    }

    public IActivityImplementation Implementation => _implementation;


    public List<ActivityParameter> IncomingParameters => _incomingParameters;


    public MasterWorkflowContext WorkflowContext => _workflowContext;

    public async Task<List<ActivityResult>> ExecuteAsync(List<ActivityParameter> parameters,
        Dictionary<Guid, List<ActivityResult>> results, CancellationToken cancellationToken)
    {
        // Started is published before the handler runs, so listeners see it even when HandleAsync
        // throws.
        await SendStatusChangedAsync(results, ActivityStatuses.Started);

        List<ActivityResult> result;

        try
        {
            result = await _implementation.HandleAsync(parameters, results, cancellationToken);

            if (_implementation.Behavior == ActivityBehaviors.Blocking)
            {
                // Registering the awaiting state sits inside the try, so a failure while
                // encrypting or storing it is also reported as Failed.
                await AddAwaitingStateAsync();
            }
        }
        catch (Exception e)
        {
            // e.ToString() puts the exception type, message and stack trace into the state
            // message. The bare throw then passes the original exception to the caller with its
            // stack trace kept.
            await SendStatusChangedAsync(results, ActivityStatuses.Failed, e.ToString());

            throw;
        }

        // A Blocking activity ends this call as Blocked rather than Succeed; its success is
        // published later by OnAwaitingCompletedAsync.
        if (_implementation.Behavior == ActivityBehaviors.Blocking)
        {
            await SendStatusChangedAsync(results, ActivityStatuses.Blocked);
        }
        else
        {
            await SendStatusChangedAsync(results, ActivityStatuses.Succeed);
        }

        return result;
    }

    public async Task OnAwaitingCompletedAsync(ActivityResult result)
    {
        // The awaiting state is removed under the same instance and activity ids that
        // AddAwaitingStateAsync stored it with.
        await _awaitingStateService.RemoveAwaitingStateAsync(_workflowContext.InstanceId, _implementation.Id);

        // The dictionary holds only this activity's own id, which SendStatusChangedAsync filters
        // out, so the message carries just the current Succeed state.
        Dictionary<Guid, List<ActivityResult>> results = new()
        {
            { _implementation.Id, new(1) { result } }
        };

        await SendStatusChangedAsync(results, ActivityStatuses.Succeed);
    }

    private async Task SendStatusChangedAsync(Dictionary<Guid, List<ActivityResult>> activitiesResults,
        ActivityStatuses currentActivityStatus, string? message = null)
    {
        // Every results key except this activity's own becomes a placeholder state marked Succeed,
        // with UniqueName Undefined and empty lists. For results keyed A, B and this activity, the
        // message carries two placeholders plus the current entry, three states in all.
        var states = activitiesResults.Where(x => x.Key != _implementation.Id)
            .Select(x => new ActivityStateModel()
            {
                WorkflowSchemaId = _workflowContext.SchemaId,
                WorkflowInstanceId = _workflowContext.InstanceId,
                WorkflowSchemaName = _workflowContext.Name,
                ActivityId = x.Key,
                UniqueName = "Undefined",
                ActivityStatus = ActivityStatuses.Succeed,
                ActivityName = string.Empty,
                Parameters = new List<ActivityParameter>(),
                Results = new List<ActivityResult>(),
                IsCurrent = false,
                Message = null
            }).ToList();

        // Only the current entry carries user data and start type, and its name falls back to
        // UniqueName when Name is null.
        states.Add(new ActivityStateModel()
        {
            WorkflowSchemaId = _workflowContext.SchemaId,
            WorkflowInstanceId = _workflowContext.InstanceId,
            WorkflowSchemaName = _workflowContext.Name,
            UserId = _workflowContext.UserId,
            UserName = _workflowContext.UserName,
            StartType = _workflowContext.StartType,
            ActivityId = _implementation.Id,
            UniqueName = _implementation.UniqueName,
            ActivityStatus = currentActivityStatus,
            ActivityName = _implementation.Name ?? _implementation.UniqueName,
            Message = message,
            IsCurrent = true
        });

        await _activityStateEventObservable.PublishAsync(new ActivityStateChangedMessage() { States = states });
    }

    private async Task AddAwaitingStateAsync()
    {
        var securedParameters = await EncryptSecureParametersAsync(_incomingParameters);
        // Encryption runs before serialization, so non-empty secure text values enter the payload
        // already encrypted.
        var serializedParameters = ActivityParametersSerializer.Serialize(securedParameters);

        await _awaitingStateService.AddAwaitingStateAsync(new WorkflowAwaitingStateModelCreate()
        {
            ActivityId = _implementation.Id,
            WorkflowSchemaId = _workflowContext.SchemaId,
            WorkflowInstanceId = _workflowContext.InstanceId,
            UniqueName = _implementation.UniqueName,
            Payload = serializedParameters
        });
    }

    private async Task<List<ActivityParameter>> EncryptSecureParametersAsync(List<ActivityParameter> parameters)
    {
        // no need in deep copy
        var encryptedParameters = new List<ActivityParameter>(parameters);
        // The query is lazy and runs inside the foreach, encrypting one value per await; null or
        // empty secure values are skipped and left as they are.
        var securedParameters = encryptedParameters
            .Where(x => x is ActivityParameter.SecureTextParameter)
            .Cast<ActivityParameter.SecureTextParameter>()
            .Where(x => !string.IsNullOrEmpty(x.Value));

        foreach (var secureParameter in securedParameters)
        {
            secureParameter.Value = await _encryptionService.EncryptValue(secureParameter.Value);
        }

        return encryptedParameters;
    }

}
