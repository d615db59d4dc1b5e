/*
 * Process run states; TimedOut is decimal 10, not the next binary value after Canceled (4).
 */
namespace GalmeRo.Common.Models.Enums;

public enum ProcessStatus
{
    NotActive = 0b0000,

    InProgress = 0b0001,

    Failed = 0b0010,

    Succeed = 0b0011,

    Canceled = 0b0100,

    TimedOut = 10
}
