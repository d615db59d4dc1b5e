namespace GalmeRo.Workflows.Core.Workflows;

/// <summary>
/// Provides an activity connection defintion
/// </summary>
public sealed record ConnectionDefinition
{
    public ConnectionDefinition(Guid id, string port)
    {
        // No check is made here, so an empty id or a null port is stored as given.
        Id = id;
        Port = port;
    }

    public Guid Id { get; set; }
    public string Port { get; set; }
}
