/*
 * Local storage keys for app state and navigation bar settings.
 */
namespace GalmeRo.Common.Constants
{
    public static class LocalStorage
    {
        public const string APP_STATE = "AppState";
        public const string NAV_BAR_SETTING = "NavBarSettings";
    }
}
