/*
 * Event log model without an Id; it adds no members.
 */
namespace GalmeRo.EventHandling.Abstractions.Models;

public record EventLogModelNew : EventLogModel
{
}
