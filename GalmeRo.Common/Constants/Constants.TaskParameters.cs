/*
 * Name of the error message task parameter.
 */
namespace GalmeRo.Common.Constants
{
    public static class TaskParameters
    {
        public const string ERROR_PARAMETER_NAME = "ErrorMessage";
    }
}
