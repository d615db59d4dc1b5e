/*
 * Regex patterns checking dependency versions and names, plus an XML element name.
 */
namespace GalmeRo.Common.Constants
{
    public static class Dependencies
    {
        /// <summary>
        /// Needs two to six dotted numeric parts, so 1.2.3-beta1 matches but 1 does not.
        /// </summary>
        public const string VERSION_REGEX = @"^\d{1,10}(\.\d{1,10}){1,5}(?:-(?:([a-zA-Z])+)[\d\.\w-]{1,20})?$";
        public const string NAME_REGEX = @"^[a-zA-Z0-9\.\-]{1,}$";
        public const string PROJECT_DEPENDENCY_XML_BLOCK = "ProjectDependency";
    }
}
