/*
 * Default user activity monitoring span, five minutes going by the name.
 */
namespace GalmeRo.Common.Constants
{
    public static class ConfigDefaultConstansts
    {
        public const int MonitoringUserActivityMinutes = 5;
    }
}
