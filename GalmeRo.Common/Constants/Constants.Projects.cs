/*
 * File extensions for a project entry point and for a project.
 */
namespace GalmeRo.Common.Constants
{
    public static class Projects
    {
        public const string EVVIVIO_PROJECT_ENTRYPOINT_EXTENSION = ".evvivio";
        public const string EVVIVIO_PROJECT_EXTENSION = ".pixproj";
    }
}
