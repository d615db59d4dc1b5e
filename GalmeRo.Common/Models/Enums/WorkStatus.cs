/*
 * Work run states; InTimedOut jumps to 20, leaving 10 to 19 unused.
 */
namespace GalmeRo.Common.Models.Enums;

public enum WorkStatus
{
    Undefined,
    New,
    InProgress,
    Failed,
    Succeed,
    Canceled,
    Disconnected,
    Stopped,
    TimedOut,
    NoVacantLicense,
    InTimedOut = 20
}
