/*
 * Project record with access group, privacy flag and creator; the version list starts empty and
 * ActiveVersion is separate. Record equality compares members, and the list compares by reference.
 */
using GalmeRo.Common.Models;

namespace GalmeRo.BusinessLogic.Abstractions.Models.RpaProjects;

public record ProjectModel : IPrivateItemModel
{
    public long Id { get; set; }

    public string? Name { get; set; }

    public string? Description { get; set; }

    public long? AccessGroupId { get; set; }

    public string? AccessGroupName { get; set; }

    public bool IsPrivate { get; set; }

    public string CreatedBy { get; set; }

    public ProjectVersionModel? ActiveVersion { get; set; }

    public List<ProjectVersionModel> ProjectVersions { get; set; } = new();
}
