using System.ComponentModel.DataAnnotations;
using GalmeRo.Common.Models.Interfaces;
using GalmeRo.Workflows.Contracts.Models.Parameters;

namespace GalmeRo.Workflows.Core.Data.Models;

/// <summary>
/// Links a workflow schema to an entity one of its parameters uses, e.g. a work definition or a
/// mail account, so that the entity's users can be found.
/// </summary>
public class WorkflowParameterSourceReference : IEntity
{
    /// <summary>
    /// Private constructor kept for Entity Framework materialisation.
    /// </summary>
    private WorkflowParameterSourceReference()
    {
    }

    public WorkflowParameterSourceReference(long workflowSchemaId, long parameterSourceId, ParameterSourceTypes parameterSourceType)
    {
        WorkflowSchemaId = workflowSchemaId;
        ParameterSourceId = parameterSourceId;
        ParameterSourceType = parameterSourceType;
    }

    [Key]
    public long Id { get; set; }

    public long WorkflowSchemaId { get; set; }
    public WorkflowSchema WorkflowSchema { get; set; }

    public long ParameterSourceId { get; set; }

    public ParameterSourceTypes ParameterSourceType { get; set; }
}
