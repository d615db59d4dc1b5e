/*
 * List filter narrowed by an optional workflow schema id, plus base fields.
 */
namespace GalmeRo.Common.Filters.Models.Filters.Workflows;

public sealed class WorkflowHistoryListFilter : ListFilterBase
{
    public long? WorkflowSchemaId { get; set; }
}
