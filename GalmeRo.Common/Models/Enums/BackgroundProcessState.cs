/*
 * Lifecycle states of a background process, numbered from New at zero.
 */
namespace GalmeRo.Common.Models.Enums;

public enum BackgroundProcessState
{
    New,
    InProgress,
    Completed,
    Failed,
    Cancelled
}
