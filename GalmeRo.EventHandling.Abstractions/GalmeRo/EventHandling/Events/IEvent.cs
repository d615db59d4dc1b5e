/*
 * Identity, occurrence time, type name and optional metadata that IEventBus.Subscribe requires of
 * each event type.
 */
using System;
using System.Collections.Generic;

namespace GalmeRo.EventHandling.Events;
public interface IEvent
{
    Guid EventId { get; }
    DateTime OccurredOn { get; }
    string EventTypeName { get; }
    Dictionary<string, object?>? Metadata { get; }
}
