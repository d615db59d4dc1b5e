/*
 * Job priority levels, ordered Low 1, Regular 5, High 100.
 */
namespace GalmeRo.Common.Constants
{
    public enum QuartzJobPriority
    {
        Low = 1,
        Regular = 5,
        High = 100
    }
}
