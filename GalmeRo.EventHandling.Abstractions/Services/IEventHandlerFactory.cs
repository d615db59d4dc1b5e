using GalmeRo.EventHandling.Abstractions.Enums;

namespace GalmeRo.EventHandling.Abstractions.Services;

/// <summary>
/// Picks the IEventHandler that carries out a given handler kind.
/// </summary>
public interface IEventHandlerFactory
{
    IEventHandler CreateHandler(EventHandlerTypes handlerType);
}
