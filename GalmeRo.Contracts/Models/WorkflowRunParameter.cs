namespace GalmeRo.Contracts.Models;

/// <summary>
/// The value type of a parameter passed to a workflow run; the kinds a run takes as plain text,
/// number, flag or date-time parameters.
/// </summary>
public enum WorkflowRunParameter
{
    String,
    Number,
    Bool,
    DateTime
}
