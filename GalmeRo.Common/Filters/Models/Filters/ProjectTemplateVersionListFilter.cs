/*
 * List filter that adds a required template id to the base fields.
 */
namespace GalmeRo.Common.Filters.Models.Filters;

public sealed class ProjectTemplateVersionListFilter : ListFilterBase
{
    public long TemplateId { get; set; }
}
