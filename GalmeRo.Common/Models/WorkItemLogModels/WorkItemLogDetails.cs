namespace GalmeRo.Common.Models.WorkItemLogModels;

/// <summary>
/// Names and ids of a work item's definition, project and agent, copied into each WorkItemLog.
/// </summary>
public class WorkItemLogDetails
{
    public long WorkDefinitionId { get; set; }

    public string WorkDefinitionName { get; set; }

    public long ProjectId { get; set; }

    public string ProjectName { get; set; }

    public long AgentId { get; set; }

    public string AgentName { get; set; }
}
