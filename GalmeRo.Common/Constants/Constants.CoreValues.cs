/*
 * Request settings and duplicate keys, plus the access-denied page as an app-relative '~' path.
 */
namespace GalmeRo.Common.Constants
{
    public static class CoreValues
    {
        public const string RequestSettings = "RequestSettings";
        public const string AccessDeniedPage = "~/Identity/Account/AccessDenied";
        public const string AccessDenied = "AccessDenied";
        public const string DuplicatesFound = "DuplicatesFound";
    }
}
