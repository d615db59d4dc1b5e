namespace GalmeRo.EventHandling.Contracts.Models;

/// <summary>
/// Handler kinds offered in subscription filters: start a work (Action) or a workflow.
/// </summary>
public enum EventHandlerActionTypes
{
    Action,
    Workflow
}
