// Stands in for Elsa 3 (Elsa.Workflows.Core): the flowchart the engine runs: its activities, the
// connections between their ports, and the activity it starts at.

using Elsa.Workflows.Activities.Flowchart.Models;

namespace Elsa.Workflows.Activities.Flowchart.Activities;

public sealed class Flowchart : Activity
{
    public required IActivity Start { get; set; }

    public ICollection<IActivity> Activities { get; set; } = new List<IActivity>();

    public ICollection<Connection> Connections { get; set; } = new List<Connection>();
}
