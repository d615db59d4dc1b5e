/*
 * Starts, stops and resumes workflow instances built from stored schemas. The public start method
 * loads a schema and refuses to start if its last status is not an allowed start status or if the
 * access-group check reports problems. It then copies the caller's parameter values onto the
 * schema's defined parameters, builds the workflow and hands it to the private runner. That runner
 * subscribes a resume observer for the instance before running, so each ready-to-resume message
 * for that instance rebuilds the workflow from the freshly loaded schema and resumes it.
 * State-changed messages are published on start, after each run or resume, on failure and on stop.
 */
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Extensions.Logging;
using GalmeRo.Workflows.Activities.Custom;
using GalmeRo.Workflows.Core.Data.Models;
using GalmeRo.Workflows.Core.Exceptions;
using GalmeRo.EventHandling.Abstractions.Models.Messages;
using GalmeRo.EventHandling.Abstractions.Services.Internal;
using GalmeRo.Workflows.Core.Constants;
using GalmeRo.Workflows.Core.Models;
using GalmeRo.Workflows.Core.Models.State;
using GalmeRo.Workflows.Core.Models.Validation;
using GalmeRo.Workflows.Core.Workflows;
using GalmeRo.Workflows.Services.Contracts;
using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Contracts.Models.Parameters;
using GalmeRo.Workflows.Contracts.Models.Presentation;
using Master.Common;
using GalmeRo.Common.Common;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Identity;

namespace GalmeRo.Workflows.Services;

/// <summary>
/// The workflow service
/// </summary>
/// <param name="databaseFactory">The database factory</param>
/// <param name="schemaService">The workflow schema service</param>
/// <param name="workflowBuilder">The workflow builder</param>
/// <param name="dateTimeProvider">The date time provider</param>
/// <param name="workflowRunner">The workflow runner</param>
/// <param name="workflowChronicler">The workflow chronicler</param>
/// <param name="workflowAwaitingStateService">The workflow awaiting state service</param>
/// <param name="customActivitiesLoader">The custom activities loader</param>
/// <param name="workflowSchemaValidator">The workflow schema validator</param>
/// <param name="logger">The logger</param>
/// <param name="workflowEventObservable">The event publisher</param>
/// <param name="workflowReadyToResumeEventObservable">The workflow is ready to resume event publisher</param>
internal sealed class WorkflowService(
    IMasterDatabaseFactory databaseFactory,
    WorkflowBuilder workflowBuilder,
    IMasterWorkflowRunner workflowRunner,
    IWorkflowChronicler workflowChronicler,
    IWorkflowSchemaService schemaService,
    ILogger<WorkflowService> logger,
    IDateTimeProvider dateTimeProvider,
    IWorkflowAwaitingStateService workflowAwaitingStateService,
    ICustomActivitiesLoader customActivitiesLoader,
    IWorkflowReferenceService workflowSchemaValidator,
    InternalEventObservable<WorkflowStateChangedMessage> workflowEventObservable,
    InternalEventObservable<WorkflowReadyToResumeMessage> workflowReadyToResumeEventObservable,
    IWorkflowNotificationService notificationService,
    IMasterUser masterUser) : IWorkflowService
{
    private readonly IWorkflowSchemaService _schemaService = schemaService;
    private readonly WorkflowBuilder _workflowBuilder = workflowBuilder;
    /// <summary>
    /// Runs and resumes both go through this wrapper, which receives the same chronicler that
    /// StopWorkflowAsync calls directly.
    /// </summary>
    private readonly WorkflowHistoryDecorator _workflowRunner = new(workflowRunner, workflowChronicler);
    private readonly IWorkflowChronicler _workflowChronicler = workflowChronicler;
    /// <summary>
    /// ILogger&lt;T&gt; is covariant, so the ILogger&lt;WorkflowService&gt; instance is stored as
    /// ILogger&lt;IWorkflowService&gt; and keeps its original category.
    /// </summary>
    private readonly ILogger<IWorkflowService> _logger = logger;
    private readonly IDateTimeProvider _dateTimeProvider = dateTimeProvider;
    private readonly IMasterDatabaseFactory _databaseFactory = databaseFactory;
    private readonly IWorkflowAwaitingStateService _workflowAwaitingStateService = workflowAwaitingStateService;
    private readonly ICustomActivitiesLoader _customActivitiesLoader = customActivitiesLoader;
    private readonly IWorkflowReferenceService _workflowSchemaValidator = workflowSchemaValidator;
    private readonly InternalEventObservable<WorkflowStateChangedMessage> _workflowStateEventObservable = workflowEventObservable;
    private readonly InternalEventObservable<WorkflowReadyToResumeMessage> _workflowReadyToResumeEventObservable = workflowReadyToResumeEventObservable;

    /// <summary>
    /// Read once at construction; when the user has no Id or Login, the system user id and "System"
    /// are used, and every workflow built by this instance carries these values.
    /// </summary>
    private readonly string _userId = masterUser.Id ?? SystemMasterUser.USER_ID;
    private readonly string _userName = masterUser.Login ?? "System";

    public async Task RunWorkflowAsync(long workflowSchemaId, WorkflowStartTypes startType, List<ActivityParameter> parameters, CancellationToken cancellationToken)
    {
        var workflowSchema = await _schemaService.GetByIdAsync(workflowSchemaId);

        // Checks the last workflow status

        if (workflowSchema.LastStatus.HasValue)
        {
            // A schema with no last status has never run and skips this check; otherwise the
            // status must be one of the start-allowed statuses.
            if (!GalmeRo.Workflows.Core.Constants.Workflows.AWAILABLE_FOR_START_STATUSES.Contains(workflowSchema.LastStatus.Value))
                throw new WorkflowStartingException(workflowSchemaId, "The workflow already started");
        }

        // Checks the access rights to the activity parameters

        if (workflowSchema.AccessGroupId.HasValue)
        {
            var parameterAccessCheckResult = await _workflowSchemaValidator.ValidateAccessGroupsAsync(
                workflowSchema.ActivitySequence,
                workflowSchema.AccessGroupId.Value,
                cancellationToken
                );

            // A non-empty result lists the inaccessible parameters and is passed into the
            // exception so the caller can see them.
            if (parameterAccessCheckResult.Count > 0)
            {
                throw new WorkflowStartingException("The workflow schema contains parameters that are not accessible for the current access group", parameterAccessCheckResult);
            }
        }

        // Merges and validates the parameters

        var mergedActivitySequence = MergeWorkflowInputParameters(
            workflowSchema.ActivitySequence,
            parameters
            );

        // Builds the workflow

        var workflow = _workflowBuilder.Build(
            workflowSchemaId,
            workflowSchema.Name,
            mergedActivitySequence,
            _userId,
            _userName,
            startType
        );

        // Only WorkflowStartingException escapes the private overload; other failures there are
        // logged and published as Failed.
        await RunWorkflowAsync(workflow, startType, cancellationToken);
    }

    /// <summary>
    /// Stops the workflow
    /// </summary>
    /// <param name="schemaId">The Workflow schema id</param>
    public async Task StopWorkflowAsync(long schemaId)
    {
        // The schema is read straight from the database factory, and a missing schema is tolerated
        // through the null-conditional access below.
        var workflowSchema = await _databaseFactory.GetByIdAsync<WorkflowSchema>(schemaId);

        // If there is no schema or no last instance id, a new Guid is used, so the cancel entry
        // and message carry an id that belongs to no run.
        var workflowInstanceId = workflowSchema?.LastInstanceId ?? Guid.NewGuid();

        // The order is: record the end as Canceled, drop any awaiting states for the schema, then
        // publish the Canceled message.
        await _workflowChronicler.LogWorkflowEndAsync(workflowInstanceId, WorkflowStatuses.Canceled, null);

         // If the workflow is in awaiting state, removes it from the awaiting state service
        await _workflowAwaitingStateService.TryRemoveAllStatesBySchemaIdAsync(schemaId);

        await _workflowStateEventObservable.PublishAsync(
            new WorkflowStateChangedMessage(
            schemaId,
            workflowInstanceId,
            WorkflowStatuses.Canceled,
            _dateTimeProvider.Now
        ));
    }

    public void RegisterCustomActivities()
    {
        var loadingResult = _customActivitiesLoader.LoadActivitiesFromAssemblies();

        // Each entry's Value collection of successfully loaded activities is flattened into one
        // list, so activities that failed to load are never registered.
        _customActivitiesLoader.RegisterCustomActivities(loadingResult.SuccessfullyLoadedActivities.SelectMany(d => d.Value).ToList());
    }

    /// <summary>
    /// Input parameters are matched to defined ones by name, and the first match wins; input names
    /// that the sequence does not define are ignored.
    /// </summary>
    public void ValidateWorkflowInputParameters(ActivitySequenceModel activitySequence, List<ActivityParameter> parameters)
    {
        foreach (var definedParameter in activitySequence.Parameters)
        {
            var parameter = parameters.Find(x => x.Name == definedParameter.Name);

            // Skips missing parameters
            // NOTE: parameters are not required. Use values from the activity sequence as default values for the instance

            if (parameter is not ActivityParameter currentParameter)
                continue;

            var definedParameterType = definedParameter.GetType();
            var currentParameterType = currentParameter.GetType();

            // This compares exact runtime types, so a subclass of the defined type also fails. For
            // example, a defined parameter "Count" of one ActivityParameter subclass with an input
            // "Count" of another subclass throws here.
            if (definedParameterType != currentParameterType)
            {
                throw new WorkflowStartingException("The parameter '" + definedParameter.Name + "' has a different type than defined");
            }
        }
    }

    /// <summary>
    /// Runs the workflow
    /// </summary>
    /// <param name="workflow">The workflow</param>
    private async Task RunWorkflowAsync(MasterWorkflow workflow, WorkflowStartTypes startType, CancellationToken cancellationToken)
    {
        // Each run subscribes a resume observer that handles only the messages of its own instance,
        // rebuilt with this run's start type, and stays subscribed until the instance no longer waits.
        var resumeObserver = new InternalEventObserver<WorkflowReadyToResumeMessage>();
        // The observer subscribes before the run, so resume messages published while RunAsync is
        // awaiting are still handled. Messages for other instances are ignored. A resume that
        // returns anything but InProgress ends the subscription. Resumes use
        // CancellationToken.None, so they are not tied to the token of this call.
        resumeObserver.Subscribe(_workflowReadyToResumeEventObservable, async message =>
        {
            if (message.WorkflowInstanceId == workflow.InstanceId &&
                await ResumeWokflowAsync(message, startType, CancellationToken.None) != WorkflowStatuses.InProgress)
                resumeObserver.Unsubscribe();
        });

        // The scope wraps the rest of the method, including the catch blocks, so their log entries
        // carry the schema, instance and name.
        using var workflowActivityGroup = _logger.BeginScope(
            "Running the workflow {SchemaId} | {InstanceId} | {Name}",
            workflow.SchemaId,
            workflow.InstanceId,
            workflow.Name);

        _logger.LogInformation("The workflow started");

        try
        {
            if (cancellationToken.IsCancellationRequested)
            {
                // Returning here publishes no state message, so the schema's published status is
                // left unchanged.
                _logger.LogInformation("The workflow was cancelled before it started");
                resumeObserver.Unsubscribe();

                return;
            }
            
            // InProgress is published before the runner starts, so observers see the start even if
            // the run fails.
            await _workflowStateEventObservable.PublishAsync(new WorkflowStateChangedMessage(
                workflow.SchemaId,
                workflow.InstanceId,
                WorkflowStatuses.InProgress,
                _dateTimeProvider.Now)
            );

            var workflowStatus = await _workflowRunner.RunAsync(workflow, startType, cancellationToken);

            // InProgress after RunAsync means the instance is waiting for a resume, so the
            // observer is kept only in that case.
            if (workflowStatus != WorkflowStatuses.InProgress)
                resumeObserver.Unsubscribe();

            // This message is logged for every returned status, including InProgress.
            _logger.LogInformation("The workflow completed successfully");

            await _workflowStateEventObservable.PublishAsync(new WorkflowStateChangedMessage(
                workflow.SchemaId,
                workflow.InstanceId,
                workflowStatus,
                _dateTimeProvider.Now)
            );
        }
        catch (WorkflowStartingException)
        {
            // Skip exception to be available for the caller

            throw;
        }
        catch (Exception exception)
        {
            // Any other exception, including an OperationCanceledException from the runner, is
            // swallowed here and reported as Failed instead of reaching the caller.
            _logger.LogError(exception, "An error occurred while executing the workflow");
            resumeObserver.Unsubscribe();

            await _workflowStateEventObservable.PublishAsync(new WorkflowStateChangedMessage(
                workflow.SchemaId,
                workflow.InstanceId,
                WorkflowStatuses.Failed,
                _dateTimeProvider.Now)
            );
        }
    }

    /// <summary>
    /// Rebuilds the workflow for an existing instance, resumes it at the message's activity with
    /// the message's parameters, publishes the resulting status and returns it for the observer's
    /// unsubscribe decision.
    /// </summary>
    private async Task<WorkflowStatuses> ResumeWokflowAsync(WorkflowReadyToResumeMessage model, WorkflowStartTypes startType, CancellationToken cancellationToken)
    {
        try
        {
            // NOTE: Pulling schema metadata from DB to ensure the latest version is used for resuming the workflow

            var schema = await _schemaService.GetByIdAsync(model.WorkflowSchemaId);

            // Passing the message's instance id keeps the same instance identity. The activity
            // sequence comes from the stored schema, not from the values merged when the run
            // started.
            var workflow = _workflowBuilder.Build(
                schema.Id,
                schema.Name,
                schema.ActivitySequence,
                _userId,
                _userName,
                startType,
                model.WorkflowInstanceId
                );

            var status = await _workflowRunner.TryResumeWokflowAsync(new WorkflowResumeModel(
                    model.WorkflowSchemaId,
                    model.WorkflowInstanceId,
                    model.ActivityId,
                    model.Parameters),
                workflow,
                cancellationToken);

            // Publish the workflow status changed event

            await _workflowStateEventObservable.PublishAsync(new WorkflowStateChangedMessage(
                workflow.SchemaId,
                workflow.InstanceId,
                status,
                _dateTimeProvider.Now)
            );

            return status;
        }
        catch (Exception exception)
        {
            _logger.LogError(exception, "An error occurred while resuming the workflow. SchemaId: {WorkflowSchemaId}, InstanceId: {WorkflowInstanceId}",
                model.WorkflowSchemaId,
                model.WorkflowInstanceId);

            // Failures in loading, building, resuming or publishing all surface as
            // WorkflowStartingException with the original as the inner exception.
            throw new WorkflowStartingException($"An error occurred while resuming the workflow. SchemaId: {model.WorkflowSchemaId}, InstanceId: {model.WorkflowInstanceId}", exception);
        }
    }

    /// <summary>
    /// Mutates the schema's activity sequence in place and returns that same object, so the merged
    /// values replace the defined defaults only for parameters the caller supplied.
    /// </summary>
    private ActivitySequenceModel MergeWorkflowInputParameters(
        ActivitySequenceModel activitySequence,
        List<ActivityParameter> inputParameters)
    {
        // Validate and merge the input parameters into the activity sequence

        ValidateWorkflowInputParameters(activitySequence, inputParameters);

        foreach (var definedParameter in activitySequence.Parameters)
        {
            var parameter = inputParameters.Find(x => x.Name == definedParameter.Name);

            // NOTE: Skips missing parameters

            if (parameter == null)
                continue;

            if (parameter is not ActivityParameter currentParameter)
                continue;

            try
            {
                // The dynamic assignment is bound at runtime on the concrete parameter types.
                // Validation has already ensured both sides share the same type, so their Value
                // members correspond. For example, a defined "Count" with Value 5 and an input
                // "Count" with Value 10 ends with 10.
                dynamic definedValue = definedParameter;
                dynamic currentValue = currentParameter;

                definedValue.Value = currentValue.Value;
            }
            catch
            {
                // If binding fails, for example because the type has no settable Value, the
                // parameter keeps its defined value and merging continues with the next one.
                continue;
            }
        }

        return activitySequence;
    }
}
