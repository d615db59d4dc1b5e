/*
 * Name strings for a directory authentication provider, the key for its values, and a target claim
 * name.
 */
namespace GalmeRo.Common.Constants
{
    public static class AuthenticationProviders
    {
        public const string ACTIVE_DIRECTORY_PROVIDER = "Active Directory";
        public const string ACTIVE_DIRECTORY_AUTH_VALUES = "ActiveDirectoryAuthValues";
        public const string TARGET_CLAIM_NAME = "target";
    }
}
