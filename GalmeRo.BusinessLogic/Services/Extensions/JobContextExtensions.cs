/*
 * Reads a Quartz job's "model" entry from its merged data map as the caller's type.
 */
using Quartz;

namespace GalmeRo.BusinessLogic.Services.Extensions
{
    public static class JobContextExtensions
    {
        public static T GetModel<T>(this IJobExecutionContext context)
        {
            return (T)context.MergedJobDataMap.Get("model");
        }
    }
}
