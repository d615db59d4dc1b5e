using Microsoft.EntityFrameworkCore;

namespace GalmeRo.Common.Models.Entities;

/// <summary>
/// Link between a dependency version and an author; the pair of ids is the key.
/// </summary>
[PrimaryKey(nameof(DependencyVersionId), nameof(DependencyAuthorId))]
public class DependencyVersionToAuthor
{
    public long DependencyVersionId { get; set; }
    public DependencyVersion DependencyVersion { get; set; }
    public long DependencyAuthorId { get; set; }
    public DependencyAuthor DependencyAuthor { get; set; }
}
