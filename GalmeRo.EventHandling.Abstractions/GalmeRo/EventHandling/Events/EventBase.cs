/*
 * Base for events that stamps each new instance with a fresh Guid and the current UTC time;
 * subclasses supply the type name.
 */
using System;
using System.Collections.Generic;

namespace GalmeRo.EventHandling.Events;

public abstract class EventBase : IEvent
{
    public abstract string EventTypeName { get; }
    
    protected EventBase()
    {
        EventId = Guid.NewGuid();
        OccurredOn = DateTime.UtcNow;
    }

    public Guid EventId { get; init; }
    public DateTime OccurredOn { get; init; }
    public Dictionary<string, object>? Metadata { get; set; }
}
