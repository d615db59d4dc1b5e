/*
 * List filter that adds an optional task history id to the base fields.
 */
namespace GalmeRo.Common.Filters.Models.Filters
{
    public sealed class TaskHistoryListFilter : ListFilterBase
    {
        public int? TaskHistoryId { get; set; }
    }
}
