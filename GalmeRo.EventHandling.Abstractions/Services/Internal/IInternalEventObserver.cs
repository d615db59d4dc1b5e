using System;
using GalmeRo.EventHandling.Abstractions.Models.Messages;

namespace GalmeRo.EventHandling.Abstractions.Services.Internal;

public interface IInternalEventObserver
{
    /// <summary>
    /// The internal message type this observer listens for.
    /// </summary>
    Type EventMessageType { get; }

    /// <summary>
    /// Unsubscribes all subscribers from the event.
    /// </summary>
    void Unsubscribe();
}
