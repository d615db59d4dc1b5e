/*
 * States of a logged event, passed to IEventLogService.UpdateStatusAsync.
 */
namespace GalmeRo.EventHandling.Abstractions.Enums;

public enum EventStatus
{
    Created = 0,
    Processing = 1,
    Processed = 2,
    Failed = 3
}
