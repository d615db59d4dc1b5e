/*
 * Cookie key names for list state (page, filter set, sort column and type, page number), page
 * paths, the client time zone offset, menu collapse state and the access group filter.
 */
namespace GalmeRo.Common.Constants
{
    public static class Cookies
    {
        public const string CurrentPage = "CurrentPage";
        public const string FilterSet = "FilterSet";
        public const string SortColumnName = "SortColumnName";
        public const string SortType = "SortType";
        public const string PageNumber = "PageNumber";
        /// <summary>
        /// From here to Audit the values are URL paths starting with '/', unlike the plain key
        /// names above.
        /// </summary>
        public const string Logs = "/Logs";
        public const string TaskHistories = "/TaskHistories";
        public const string TaskQueuesDetails = "/TaskQueues/Details";
        public const string ProcessHistories = "/ProcessHistories";
        public const string ProcessLogs = "/ProcessLogs";
        public const string QueuesDetails = "/QueueItems";
        public const string LicenseUtilization = "/LicenseUtilization";
        public const string Audit = "/Audit";

        public const string ClientTimeZoneOffset = "ClientTimeZoneOffset";

        /// <summary>
        /// The stored key is navCollapsed, which differs from the constant's name.
        /// </summary>
        public const string IsMenuCollapsed = "navCollapsed";

        public const string GlobalFilterAccessGroupKey = "GlobalFilterForAccessGroup";
    }
}
