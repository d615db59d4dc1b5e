/*
 * How a run was started: manually, by scheduler, by process or by API.
 */
namespace GalmeRo.Common.Models.Enums;

public enum StartType
{
    Manually,

    Scheduler,

    Process,

    Api
}
