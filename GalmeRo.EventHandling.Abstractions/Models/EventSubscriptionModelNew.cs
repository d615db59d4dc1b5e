/*
 * Subscription model without an Id; it adds no members.
 */
namespace GalmeRo.EventHandling.Abstractions.Models;

public record EventSubscriptionModelNew : EventSubscriptionModel
{
}
