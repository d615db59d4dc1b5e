using GalmeRo.Workflows.Contracts.Models;

namespace GalmeRo.Workflows.Core.Workflows;

/// <summary>
/// Provides a connection between activities in the workflow's logic
/// </summary>
public sealed record MasterActivityConnection
{
    public MasterActivityConnection(ActivityConnectionModel model)
    {
        // The model's ids and ports are copied into new definitions, so later changes to the model
        // do not reach this connection.
        Source = new(model.SourceId, model.SourcePort);
        Target = new(model.TargetId, model.TargetPort);
    }

    public ConnectionDefinition Source { get; set; }
    public ConnectionDefinition Target { get; set; }
}
