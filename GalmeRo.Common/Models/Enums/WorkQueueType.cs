/*
 * Work queue modes: Default (0), Strict (1) and Hybrid (2).
 */
namespace GalmeRo.Common.Models.Enums;

public enum WorkQueueType
{
    Default = 0,

    Strict = 1,

    Hybrid = 2,
}
