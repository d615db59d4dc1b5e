/*
 * Result shape for a NuGet dependency. Its authors and tags are carried as separate name and id
 * sequences, and each sequence is null until assigned.
 */
namespace GalmeRo.Common.Models.CustomQueryModels;

public sealed class NuGetDependencyCustomQueryResultItem
{
    public long Id { get; set; }

    public string Name { get; set; }

    public string Description { get; set; }

    public string LastVersion { get; set; }

    public IEnumerable<string> AuthorsNames { get; set; }

    public IEnumerable<long> AuthorsId { get; set; }

    public IEnumerable<string> TagsNames { get; set; }

    public IEnumerable<long> TagsId { get; set; }

    public DateTime CreatedOn { get; set; }

    public DateTime? ModifiedOn { get; set; }
}
