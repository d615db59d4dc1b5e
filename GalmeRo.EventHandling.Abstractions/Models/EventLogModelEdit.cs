/*
 * Event log model that also carries its numeric Id.
 */
namespace GalmeRo.EventHandling.Abstractions.Models;

public record EventLogModelEdit : EventLogModel
{
    public long Id { get; set; }
}
