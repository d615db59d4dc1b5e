/*
 * Id of the default work queue, fixed at 1.
 */
namespace GalmeRo.Common.Constants
{
    public static class WorkQueues
    {
        public const long DefaultWorkQueueId = 1;
    }
}
