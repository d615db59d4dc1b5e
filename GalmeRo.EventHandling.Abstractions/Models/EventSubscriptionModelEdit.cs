/*
 * Subscription model that also carries its numeric Id.
 */
namespace GalmeRo.EventHandling.Abstractions.Models;

public record EventSubscriptionModelEdit : EventSubscriptionModel
{
    public long Id { get; set; }
}
