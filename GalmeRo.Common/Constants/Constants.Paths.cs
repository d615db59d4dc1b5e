/*
 * Route strings. Hub and API prefixes are bare segments, and the others are absolute paths for
 * health, metrics, identity pages, token endpoints, hubs, licensing, directory lookup and
 * framework routes.
 */
namespace GalmeRo.Common.Constants
{
    public static class Paths
    {
        /// <summary>
        /// HUB and API have no leading slash, unlike API_PATH, which is "/api" for the same
        /// segment.
        /// </summary>
        public const string HUB = "hub";
        public const string API = "api";

        public const string HEALTH_PATH = "/status";
        public const string OTEL = "/metrics";

        public const string ACCESS_DENIED_PATH = "/Identity/Account/AccessDenied";
        public const string HOME_PATH = "/";
        public const string ERROR_PATH = "/Error";

        public const string LOGIN_PATH = "/Identity/Account/Login";
        public const string LOGOUT_PATH = "/Identity/Account/Logout";
        public const string AUTH_CALLBACK_PATH = "/Identity/Account/AuthCallback";

        public const string TOKEN_PATH = "/token";
        public const string HOSTS_TOKEN_PATH = "/hosts/token";
        public const string API_PATH = "/api";

        public const string AGENT_HUB_PATH = "/agentHub";
        public const string HOST_HUB_PATH = "/hostHub";
        public const string DATA_EVENTS_PATH = "/dataevents";
        public const string STUDIO_PATH = "/studioHub";
        public const string RUNNER_PATH = "/runnerHub";
        public const string PROJECT_PATH = "/projectHub";
        public const string ATTACHMENT_FILE_HUB_PATH = "/attachmentFileHub";

        public const string MASTER_LICENSE_PATH = "/MasterLicense";
        public const string ROBOT_LICENSE_PATH = "/RobotLicenses";
        public const string LICENSE_UTILIZATION_PATH = "/LicenseUtilization";
        public const string ACTIVE_DIRECTORY_JSON = "/admin/getadusersjson";
        /// <summary>
        /// MCP_PATH and NUGET_API sit under API_PATH, so a prefix match on "/api" also matches
        /// them.
        /// </summary>
        public const string MCP_PATH = "/api/mcp";
        public const string BLAZOR_ENGINE = "/_blazor";
        public const string BLAZOR_FRAMEWORK = "/_framework";
        public const string NUGET_API = "/api/nuget";
    }
}
