namespace Master.Models.Workflows;

/// <summary>
/// Canvas coordinates of a workflow node.
/// </summary>
public sealed class WorkflowCanvasMeta
{
    /// <summary>Canvas X coordinate of the workflow node.</summary>
    public float CoordinateX { get; set; }

    /// <summary>Canvas Y coordinate of the workflow node.</summary>
    public float CoordinateY { get; set; }
}
