/*
 * Per-handler run states, passed to IEventHandlerLogService.UpdateStatusAsync; Pending is zero.
 */
namespace GalmeRo.EventHandling.Abstractions.Enums;

public enum HandlerExecutionStatus
{
    Pending = 0,
    Running = 1,
    Success = 2,
    Failed = 3,
    Retry = 4
}
