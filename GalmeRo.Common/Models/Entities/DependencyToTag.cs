using Microsoft.EntityFrameworkCore;

namespace GalmeRo.Common.Models.Entities;

/// <summary>
/// Link between a dependency and a tag; the pair of ids is the key.
/// </summary>
[PrimaryKey(nameof(DependencyId), nameof(DependencyTagId))]
public class DependencyToTag
{
    public long DependencyId { get; set; }
    public Dependency Dependency { get; set; }
    public long DependencyTagId { get; set; }
    public DependencyTag DependencyTag { get; set; }
}
