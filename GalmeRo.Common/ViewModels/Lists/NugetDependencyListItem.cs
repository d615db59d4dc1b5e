/*
 * Maps a NuGet dependency query result to a list row, copying scalar fields and passing authors
 * and tags through as sequences. The parameterless constructor leaves all values at their
 * defaults, with Authors and Tags null.
 */
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Common.ViewModels.Lists;

[ColumnSettings(FilterElements.SearchTerm)]
public sealed class NugetDependencyListItem
{
    [ColumnDefinition(Visible = false)]
    public long Id { get; set; }

    [ColumnDefinition(Frozen = true)]
    [ColumnSettings(searchDisabled: false, sortingDisabled: false)]
    public string Name { get; set; }

    [ColumnDefinition]
    public string Description { get; set; }

    [ColumnDefinition]
    [ColumnSettings(false, false)]
    public string LastVersion { get; set; }

    [ColumnDefinition(HeaderSort = false)]
    [ColumnSettings(FilterElements.NugetAuthor, true, false, true)]
    public IEnumerable<string> Authors { get; set; }

    [ColumnDefinition(HeaderSort = false)]
    [ColumnSettings(FilterElements.NugetTag, true, false, true)]
    public IEnumerable<string> Tags { get; set; }

    [ColumnDefinition(HeaderSort = true)]
    public DateTime CreatedOn { get; set; }

    [ColumnDefinition(Width = 95, MinWidth = 95, HeaderSort = false, Frozen = true)]
    [ColumnSettings(searchDisabled: true, sortingDisabled: true)]
    public string ServiceField { get; set; }

    public NugetDependencyListItem()
    { }

    public NugetDependencyListItem(NuGetDependencyCustomQueryResultItem nugetDependency)
    {
        Id = nugetDependency.Id;
        Name = nugetDependency.Name;
        Description = nugetDependency.Description;
        LastVersion = nugetDependency.LastVersion;
        // Authors holds the result's AuthorsNames sequence as it is, with no change to its items.
        Authors = nugetDependency.AuthorsNames;
        // Select is deferred, so the replacement runs each time Tags is enumerated; each tag name
        // has every ";" turned into ", ", so "a;b;c" becomes "a, b, c".
        Tags = nugetDependency.TagsNames.Select(s => s.Replace(";", ", "));
        CreatedOn = nugetDependency.CreatedOn;
    }
}
