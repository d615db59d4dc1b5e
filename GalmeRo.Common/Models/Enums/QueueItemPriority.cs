/*
 * Low, Medium and High take the values 0, 1 and 2.
 */
namespace GalmeRo.Common.Models.Enums;

public enum QueueItemPriority
{
    Low,
    Medium,
    High
}
