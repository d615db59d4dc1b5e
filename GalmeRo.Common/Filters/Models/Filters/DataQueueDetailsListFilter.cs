/*
 * List filter that adds an optional data queue id to the base fields.
 */
namespace GalmeRo.Common.Filters.Models.Filters;

public sealed class DataQueueDetailsListFilter : ListFilterBase
{
    public int? DataQueueId { get; set; }
}
