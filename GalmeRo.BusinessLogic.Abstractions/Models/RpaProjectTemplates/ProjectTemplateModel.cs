/*
 * Template with its versions, whose list starts empty rather than null, and an optional active
 * version kept apart from that list.
 */
namespace GalmeRo.BusinessLogic.Abstractions.Models.RpaProjectTemplates;

public class ProjectTemplateModel
{
    public long Id { get; set; }

    public string? Name { get; set; }

    public string? Description { get; set; }

    public List<ProjectTemplateVersionModel> TemplateVersions { get; set; } = new();

    public long? AccessGroupId { get; set; }

    public ProjectTemplateVersionModel? ActiveVersion { get; set; }
}
