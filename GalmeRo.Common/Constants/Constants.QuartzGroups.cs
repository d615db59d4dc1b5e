/*
 * Names of three job groups: master services, fire-and-forget jobs and the scheduler.
 */
namespace GalmeRo.Common.Constants
{
    public static class QuartzGroups
    {
        public const string MasterServiceGroup = "masterServices";
        public const string MasterFireForgetGroup = "masterFireForget";
        public const string MasterSchedulerGroup = "masterScheduler";
    }
}
