/*
 * Path separator and source names; the sources equal ParameterSource member names.
 */
namespace GalmeRo.Common.Constants
{
    public static class WorkflowSchemas
    {
        public const string Separator = ".";
        public const string SourceBlock = "Block";
        public const string SourceRpaParameter = "Data";
    }
}
