/*
 * Two parameter sources, Data (zero) and Block, named like the WorkflowSchemas source strings.
 */
namespace GalmeRo.Common.Blocks
{
    public enum ParameterSource
    {
        Data,
        Block
    }
}
