/*
 * Handler kinds that IEventHandlerFactory.CreateHandler turns into an IEventHandler; zero means
 * Undefined.
 */
namespace GalmeRo.EventHandling.Abstractions.Enums;

public enum EventHandlerTypes
{
    Undefined = 0,
    StartWorkflow = 1,
    StartWorkItem = 2,
    SendNotification = 3,
    SendEmail = 4,
    WebhookCall = 5,
    AddToQueue = 6,
    CustomEventEmit = 7
}
