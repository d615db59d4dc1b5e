namespace GalmeRo.Workflows.Contracts.Models.Presentation;

/// <summary>
/// Event arguments containing information about activity state changes within a workflow instance.
/// </summary>
/// <param name="WorkflowSchemaId">Database ID of the workflow schema being executed.</param>
/// <param name="WorkflowInstanceId">Unique identifier of the workflow instance.</param>
/// <param name="ActivityStates">Collection of activity state changes.</param>
public record ActivityStateChangedArgs(
    long WorkflowSchemaId,
    Guid WorkflowInstanceId,
    List<ActivityStateChangedModel> ActivityStates);

/// <summary>
/// Represents the state of an individual activity within a workflow execution.
/// </summary>
/// <param name="ActivityId">Unique identifier of the activity.</param>
/// <param name="Status">Current execution status of the activity.</param>
/// <param name="IsCurrent">Whether this activity is currently executing.</param>
public record ActivityStateChangedModel(
    Guid ActivityId,
    ActivityStatuses Status,
    bool IsCurrent);
