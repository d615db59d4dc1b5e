/*
 * Template version outcome; the success flag comes from the constructor and is init-only, while
 * the other fields stay settable.
 */
using GalmeRo.Common.Infrastructure;

namespace GalmeRo.BusinessLogic.Abstractions.Models.RpaProjectTemplates;

public sealed class ProjectTemplateVersionUpdateResult(bool isSuccess)
{
    public long Id { get; set; }
    public string Version { get; set; }
    public long TemplateId { get; set; }
    public string TemplateName { get; set; }
    public bool IsSucces { get; init; } = isSuccess;
}
