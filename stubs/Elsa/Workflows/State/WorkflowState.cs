// Stands in for Elsa 3 (Elsa.Workflows.Core): the state of one workflow instance, kept in memory: status,
// bookmarks, incidents, activity results, completed activities and the arrivals at waiting joins.

using Elsa.Workflows.Memory;
using Elsa.Workflows.Models;

namespace Elsa.Workflows.State;

public sealed class WorkflowState
{
    internal WorkflowState(string id, WorkflowIdentity identity)
    {
        Id = id;
        DefinitionId = identity.DefinitionId;
        DefinitionVersionId = identity.Id;
    }

    public string Id { get; }

    public WorkflowStatus Status { get; internal set; }

    public ICollection<ActivityIncident> Incidents { get; } = new List<ActivityIncident>();

    public ICollection<Bookmark> Bookmarks { get; } = new List<Bookmark>();

    public string? CorrelationId { get; internal set; }

    public string? ParentWorkflowInstanceId { get; internal set; }

    public IDictionary<string, object> Input { get; internal set; } = new Dictionary<string, object>();

    public IDictionary<string, object> Properties { get; internal set; } = new Dictionary<string, object>();

    internal string DefinitionId { get; }

    internal string DefinitionVersionId { get; }

    internal MemoryRegister Memory { get; } = new();

    internal List<string> CompletedActivityIds { get; } = [];

    /// <summary>
    /// For each WaitAll join with a partial arrival: the ids of the inbound activities that have arrived.
    /// </summary>
    internal Dictionary<string, HashSet<string>> JoinArrivals { get; } = [];
}
