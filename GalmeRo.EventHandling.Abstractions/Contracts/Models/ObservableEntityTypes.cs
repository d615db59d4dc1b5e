namespace GalmeRo.EventHandling.Contracts.Models;

/// <summary>
/// Kinds of entity whose state changes a subscription can observe.
/// </summary>
public enum ObservableEntityTypes
{
    Work,
    Workflow,
    DataQueue
}
