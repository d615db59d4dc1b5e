/*
 * Maximum string lengths, grouped as general sizes, common fields, identifiers, paths and named
 * entities.
 */
namespace GalmeRo.Common.Constants
{
    public static class MaxLengthConstants
    {
        public const int STRING = 100;
        public const int STRING_OLD_DEFAULT = 450;
        public const int SHORT_STRING = 50;
        public const int MEDIUM_STRING = 300;
        public const int LONG_STRING = 2048;

        public const int NAME = 100;
        public const int DESCRIPTION = 300;
        public const int LOGIN = 100;
        public const int EMAIL = 100;

        /// <summary>
        /// 36 fits a Guid in hyphenated text form: 32 hex digits plus 4 hyphens.
        /// </summary>
        public const int GUID = 36;
        public const int HASH = 128;

        public const int PATH = 255;

        public const int AgentName = 100;
        public const int WorkDefinitionName = 50;
        public const int ProjectName = 100;
        public const int ProjectTemplateName = 100;
        public const int EventSubscriptionName = 200;
        public const int EventSubscriptionDisplayName = 500;
    }
}
