/*
 * Minimal internal message shape: a string entity key plus an optional numeric status.
 */
namespace GalmeRo.EventHandling.Abstractions.Models.Messages;

public interface IInternalEventMessage
{
    string EntityId { get; }

    int? StatusAsNumber { get; }
}
