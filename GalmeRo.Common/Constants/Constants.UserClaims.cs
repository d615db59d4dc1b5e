/*
 * Claim type names for last activity date and last session id.
 */
namespace GalmeRo.Common.Constants
{

    public static class UserClaims
    {

        public const string LAST_ACTIVITY_DATE_TYPE = "LastActivityDate";
        public const string LAST_SESSION_ID_TYPE = "LastSessionId";
    }
}
