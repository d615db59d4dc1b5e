namespace GalmeRo.EventHandling.Contracts.Models;

/// <summary>
/// The action parameters of a subscription, read from its handler configuration.
/// </summary>
public class EventSubscriptionUpdateRequest
{
    public List<EventActionParameterModel> ActionParameters { get; set; } = [];
}
