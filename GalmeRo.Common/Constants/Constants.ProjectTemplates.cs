/*
 * Template file extension, the same as the project extension, and the string "1.0." tied to old
 * agents.
 */
namespace GalmeRo.Common.Constants
{
    public static class ProjectTemplates
    {
        public const string EVVIVIO_TEMPLATE_EXTENSION = ".pixproj";
        public const string TEMPLATE_OLD_AGENTS = "1.0.";
    }
}
