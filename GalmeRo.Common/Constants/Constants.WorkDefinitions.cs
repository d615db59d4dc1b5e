namespace GalmeRo.Common.Constants
{
    public static class WorkDefinitions
    {
        /// <summary>
        /// 86400 seconds, which is 24 hours.
        /// </summary>
        public const int MAX_EXECUTION_TIMEOUT = 24 * 60 * 60;
        /// <summary>
        /// Timeout для выполнения задачи захвата новой работы
        /// </summary>
        public const int MAX_WORK_QUEUE_START_TIMEOUT = 5_000;
    }
}
