using GalmeRo.Contracts.Responses.V2.Works;
using GalmeRo.Workflows.Contracts.Models.Enums;

namespace GalmeRo.Contracts.Models;

/// <summary>
/// The editable fields of a work definition, shared by its create, update and details DTOs.
/// </summary>
public abstract class WorkDefinitionApiModel
{
    public string Name { get; set; }

    public string Description { get; set; }

    public long ProjectId { get; set; }

    /// <summary>
    /// Null means no project version is set.
    /// </summary>
    public long? UsedProjectVersionId { get; set; }

    public long WorkQueueId { get; set; }

    /// <summary>
    /// Null means the work queue's value is used.
    /// </summary>
    public int? WorkQueueMaxUnhandledElements { get; set; }

    public int? WorkQueueStartTimeout { get; set; }

    public int? ExecutionTimeout { get; set; }

    public bool IsRepeatable { get; set; }

    public StatusLog LoggingMode { get; set; }

    public bool CreateSession { get; set; }

    public long? AccessGroupId { get; set; }

    public List<long> AgentGroupIds { get; set; }

    public List<WorkParamModel> WorkDefinitionParams { get; set; } = new();
}
