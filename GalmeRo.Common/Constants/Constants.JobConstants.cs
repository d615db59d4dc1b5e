/*
 * Name of the default job group.
 */
namespace GalmeRo.Common.Constants
{
    public static class JobConstants
    {
        public const string DEFAULT_GROUP = "DEFAULT";
    }
}
