/*
 * Default warehouse settings ids and a regex checking file system paths.
 */
using static GalmeRo.Common.Constants.MaxLengthConstants;

namespace GalmeRo.Common.Constants
{
    public static class Warehouses
    {
        public const long DEFAULT_WAREHOUSE_SETTINGS_ID = 1;
        public const long DEFAULT_LOCAL_WAREHOUSE_SETTINGS_ID = 2;
        /// <summary>
        /// Root is a drive letter, one or two slashes, or nothing; segments exclude control
        /// characters and &lt;&gt;:|?*.
        /// </summary>
        public const string PATH_REGEX = @"^([a-zA-Z]{1}:\\|[\\/]{1,2}|)([^\\/\p{C}<>:|?*]*[^\\/\p{C}<>:|?*\s]([\\/][^\\/\p{C}<>:|?*]*[^\\/\p{C}<>:|?*\s])*)?$";
    }
}
