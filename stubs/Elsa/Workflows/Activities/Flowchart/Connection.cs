// Stands in for Elsa 3 (Elsa.Workflows.Core): a flowchart connection from an activity's outcome port to
// another activity.

namespace Elsa.Workflows.Activities.Flowchart.Models;

public sealed class Connection
{
    public required Endpoint Source { get; set; }

    public required Endpoint Target { get; set; }
}

public sealed class Endpoint
{
    public Endpoint(IActivity activity, string? port = null)
    {
        Activity = activity;
        Port = port;
    }

    public IActivity Activity { get; }

    public string? Port { get; }
}
