/*
 * Default administrator user name.
 */
namespace Master.Constants
{
    public static class UserNames
    {
        public const string DEFAULT_ADMIN_NAME = "admin";
    }
}
