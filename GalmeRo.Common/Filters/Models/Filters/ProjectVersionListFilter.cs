/*
 * List filter that adds a project id to the shared base fields.
 */
namespace GalmeRo.Common.Filters.Models.Filters;

public sealed class ProjectVersionListFilter : ListFilterBase
{
    public long ProjectId { get; set; }
}
