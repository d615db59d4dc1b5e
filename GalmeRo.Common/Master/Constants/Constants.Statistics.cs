/*
 * Statistics keys. The first group covers new and processing counts and figures over 24 hours. The
 * second covers outcome counts and the same averages and SLA failures over a chosen period.
 */
namespace Master.Constants
{
    public static class Statistics
    {
        public const string STATISTICS_NEW = "Statistics_New";
        public const string STATISTICS_PROCESSING = "Statistics_Processing";
        public const string STATISTICS_AVERAGE_TIME_IN_QUEUE_24H = "Statistics_Average_Time_in_Queue_24h";
        public const string STATISTICS_AVERAGE_PROCESSING_TIME_24H = "Statistics_Average_Processing_Time_24h";
        public const string STATISTICS_SLA_TOTAL_FAILED_COUNT_24H = "Statistics_SLA_Total_Failed_Count_24h";

        /// <summary>
        /// Three of these mirror the 24h keys above, with for_Period in place of 24h.
        /// </summary>
        public const string STATISTICS_PROCESSED = "Statistics_Processed";
        public const string STATISTICS_BUSINESS_ERRORS = "Statistics_Business_Errors";
        public const string STATISTICS_TECHNICAL_ERRORS = "Statistics_Technical_Errors";
        public const string STATISTICS_TIMEOUT = "Statistics_Timeout";
        public const string STATISTICS_CANCELED = "Statistics_Canceled";
        public const string STATISTICS_AVERAGE_TIME_IN_QUEUE_FOR_PERIOD = "Statistics_Average_Time_in_Queue_for_Period";
        public const string STATISTICS_AVERAGE_PROCESSING_TIME_FOR_PERIOD = "Statistics_Average_Processing_Time_for_Period";
        public const string STATISTICS_SLA_TOTAL_FAILED_COUNT_FOR_PERIOD = "Statistics_SLA_Total_Failed_Count_for_Period";
    }
}
