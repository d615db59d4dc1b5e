/*
 * Names shared by filter storage and search controls. They cover keys for saved filter sets, ids
 * of the fast-search, period and other search controls with default values, and the names of date
 * and time fields. Most control ids use kebab case and a "fast-search-" prefix, while field names
 * use Pascal case. Renaming a value changes the key written and read, so stored data that uses the
 * old text will no longer match.
 */
namespace GalmeRo.Common.Constants
{
    public static class FilterSets
    {
        /// <summary>
        /// Camel-case keys for a saved set and its filters and fast filters; ID alone is Pascal
        /// case.
        /// </summary>
        public const string FILTER_SETS = "filterSets";
        public const string FILTERS = "filters";
        public const string FAST_FILTERS = "fastFilters";
        public const string ID = "Id";

        /// <summary>
        /// Kebab-case control ids; DEFAULT_PERIOD_FILTER_VALUE is the default value of the period
        /// control, Day.
        /// </summary>
        public const string FAST_SEARCH_FIELD = "fast-search-field";
        public const string PERIOD_FILTER = "period-list";
        public const string DEFAULT_PERIOD_FILTER_VALUE = "Day";

        /// <summary>
        /// Pascal-case names of date and time fields, unlike the kebab-case control ids around
        /// them.
        /// </summary>
        public const string CREATION_TIME = "CreationTime";
        public const string ACTION_TIME = "ActionTime";
        public const string UTILIZE_START_TIME = "UtilizeStartTime";
        public const string TIME = "Time";
        public const string START_TIME = "StartTime";

        public const string AGENT_ID = "agent-id";
        public const string FAST_SEARCH_STATUS = "fast-search-status";
        public const string FAST_SEARCH_GROUPS = "fast-search-groups";
        public const string FAST_SEARCH_PROCESSES = "fast-search-processes";
        public const string FAST_SEARCH_SCHEDULE_MODE = "fast-search-schedule-mode";
        /// <summary>
        /// This id lacks the "fast-search-" prefix, as do AGENT_ID, FAST_SEARCH_TASK_HISTORY_ID and
        /// the ids below that are not prefixed.
        /// </summary>
        public const string FAST_SEARCH_AUDIT_LOGGABLE_ACTION = "audit-loggable-action";
        public const string FAST_SEARCH_TASK = "fast-search-tasks";
        public const string FAST_SEARCH_TASK_HISTORY_ID = "task-history-ids";
        public const string FAST_SEARCH_TASK_STATUS = "fast-search-task-status";
        public const string FAST_SEARCH_TASK_START_TYPE = "fast-search-task-start-type";
        public const string FAST_SEARCH_QUEUE_ITEM_TASK = "fast-search-queue-item-task";
        public const string FAST_SEARCH_PROCESS_START_TYPE = "fast-search-process-start-type";
        public const string FAST_SEARCH_PROCESS_HISTORY_ID = "fast-search-process-history-id";
        public const string FAST_SEARCH_LOG_LEVEL = "fast-search-log-level";
        public const string FAST_SEARCH_LOG_AGENT = "fast-search-log-agent";
        public const string FAST_SEARCH_LOG_TASK = "fast-search-log-task";
        public const string FAST_SEARCH_LOG_PROJECT = "fast-search-log-project";
        public const string FAST_SEARCH_TASK_HISTORIES = "fast-search-task-histories";
        public const string FAST_SEARCH_LICENSE_UID = "fast-search-license-uid";
        /// <summary>
        /// A dotted Pascal-case path rather than a kebab-case control id.
        /// </summary>
        public const string LICENSE_UTILIZATION_USER_ID = "LicenseUtilization.UserID";
        public const string FAST_SEARCH_QUEUE_ITEM_STATUS = "fast-search-queue-item-status";
        public const string FAST_SEARCH_QUEUE_ITEM_ERROR_TYPE = "fast-search-queue-item-error-type";
        public const string FAST_SEARCH_USER_STATUS = "fast-search-user-status";
        public const string FAST_SEARCH_USER_ROLE = "fast-search-user-role";
        public const string FAST_SEARCH_USER_GROUP = "fast-search-user-group";
        /// <summary>
        /// Default value for the user status search, Active.
        /// </summary>
        public const string DEFAULT_FAST_SEARCH_USER_STATUS_VALUE = "Active";
        public const string FAST_SEARCH_DEPENDENCY_TYPE = "fast-search-dependency-type";
    }
}
