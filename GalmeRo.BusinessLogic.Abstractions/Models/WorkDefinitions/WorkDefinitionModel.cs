/*
 * Holds the editable data of a work definition: its project and the project version it uses, its
 * queue with optional limits and timeouts, logging mode, access and agent groups, and its
 * parameters.
 */
using GalmeRo.Common.Enums;
using GalmeRo.Workflows.Contracts.Models.Enums;
using System.Collections.Generic;

namespace GalmeRo.BusinessLogic.Abstractions.Models.WorkDefinitions;

public sealed record WorkDefinitionModel
{
    #region General properties

    public long Id { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public long ProjectId { get; set; }
    public long? UsedProjectVersionId { get; set; }
    public long WorkQueueId { get; set; }
    public int? WorkQueueMaxUnhandledElements { get; set; }
    public int? WorkQueueStartTimeout { get; set; }
    public int? ExecutionTimeout { get; set; }
    public bool IsRepeatable { get; set; }
    public StatusLog LoggingMode { get; set; }
    public bool IsDeleted { get; set; }
    public bool CreateSession { get; set; }
    public long? AccessGroupId { get; set; }
    public List<long> AgentGroupIds { get; set; }
    /// <summary>
    /// Starts as an empty list, so parameters can be added without a null check; AgentGroupIds has
    /// no initializer and may be null.
    /// </summary>
    public List<WorkParamModel> WorkDefinitionParams { get; set; } = new();
    #endregion
}
