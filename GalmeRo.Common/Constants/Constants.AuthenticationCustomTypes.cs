/*
 * Authentication type names; AGENT_GROUPS is also reused as Section.Groups.
 */
namespace GalmeRo.Common.Constants
{
    public static class AuthenticationCustomTypes
    {
        public const string AGENT_GROUPS = "AccessGroupId";
        public const string IS_AGENT = "IsAgent";
    }
}
