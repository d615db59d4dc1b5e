/*
 * Holds the values for creating one work item, linking it to a queue and a work definition, plus
 * optional schema, data queue, project version, agent and license links.
 */
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Abstractions.Models.WorkItem;

public class WorkItemModelCreate
{
    public long Id { get; set; }
    public long WorkQueueId { get; set; }
    public StartType StartType { get; set; }
    public WorkStatus WorkStatus { get; set; }
    public DateTime CreationTime { get; set; }
    public long WorkDefinitionId { get; set; }
    /// <summary>
    /// This and the other nullable ids stay null when unset, while WorkQueueId and WorkDefinitionId
    /// fall back to 0.
    /// </summary>
    public long? WorkflowSchemaId { get; set; }
    public string WorkflowSchemaParameters { get; set; }
    public Guid? WorkflowSchemaBlockId { get; set; }
    public long? DataQueueId { get; set; }
    public long? ProjectVersionId { get; set; }
    public long? AgentId { get; set; }
    public string ClientVersion { get; set; }
    public long? RobotLicenseId { get; set; }
    public string LaunchedBy { get; set; }
}
