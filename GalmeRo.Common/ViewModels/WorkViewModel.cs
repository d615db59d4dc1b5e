/*
 * A flat record of one work item: its status, its entry, last-start and end times, and id-and-name
 * pairs for its definition, queue, optional data queue and optional agent. The nullable ids and
 * times stay null when unset.
 */
using System;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Common.ViewModels;

public class WorkViewModel
{
    public long Id { get; set; }
        
    public WorkStatus WorkStatus { get; set; }
    
    public DateTime EntryTime { get; set; }
    
    public DateTime? LastStartTime { get; set; }
    
    public DateTime? ProcessEndTime { get; set; }
    
    public long WorkDefinitionId { get; set; }
    public string WorkDefinitionName { get; set; }
    
    public long WorkQueueId { get; set; }
    public string WorkQueueName { get; set; }
    
    public long? DataQueueId { get; set; }
    public string DataQueueName { get; set; }
    
    public long? AgentId { get; set; }
    public string AgentName { get; set; }
    public string AgentVersion { get; set; }
    
    public bool IsSoftStopActive { get; set; }
        
}
