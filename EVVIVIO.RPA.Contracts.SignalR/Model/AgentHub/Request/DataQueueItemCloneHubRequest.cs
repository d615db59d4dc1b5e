/*
 * Input for cloning a data queue item: the source item's id plus the values the clone takes. The
 * nullable fields may be left unset.
 */
using EVVIVIO.RPA.Contracts.SignalR.Constant;

namespace EVVIVIO.RPA.Contracts.SignalR.Model.AgentHub.Request;

public class DataQueueItemCloneHubRequest
{
    public long ClonedDataQueueItemId { get; init; }
    
    public string Data { get; init; }
    
    public string InputData { get; init; }
    
    public int? Priority { get; init; }
    
    public DateTime? PostponeDate { get; init; }
    
    public DateTime? DeadlineDate { get; init; }
    
    public string Comment { get; init; }
    
    public string Reference { get; init; }
    
    public int? SlaTotal { get; set; }
    
    /// <summary>
    /// The named values of this enum are New and Draft.
    /// </summary>
    public QueueItemStatusForClone Status { get; init; }
}
