/*
 * Row model for the dependency list. It is filled from a DependencyElementViewModel, or left empty
 * by the parameterless constructor. Column attributes give the file type, authors and tags their
 * own filter elements, and the class-level setting adds a search-term filter over the whole list.
 */
using GalmeRo.Common.Enums;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Enums;
using System.Collections.Generic;

namespace GalmeRo.Common.ViewModels;

[ColumnSettings(FilterElements.SearchTerm, true, false, false)]
public sealed class DependencyListItem
{
    [ColumnDefinition(Visible = false)]
    public long Id { get; set; }

    [ColumnDefinition(Frozen = true)]
    [ColumnSettings(editable: true)]
    public string Name { get; set; }

    [ColumnDefinition]
    public string Description { get; set; }

    [ColumnDefinition]
    [ColumnSettings(FilterElements.DependencyType, false, false, false)]
    public FileType FileType { get; set; }

    [ColumnDefinition]
    [ColumnSettings(false, false)]
    public string LastVersion { get; set; }

    [ColumnDefinition(HeaderSort = false)]
    [ColumnSettings(FilterElements.DependencyAuthor, true, false, true)]
    public IEnumerable<string> Authors { get; set; }

    [ColumnDefinition(HeaderSort = false)]
    [ColumnSettings(FilterElements.DependencyTag, true, false, true)]
    public IEnumerable<string> Tags { get; set; }

    [ColumnDefinition(HeaderSort = true)]
    public DateTime CreatedOn { get; set; }

    [ColumnDefinition(HeaderSort = true)]
    public DateTime? ModifiedOn { get; set; }

    [ColumnDefinition(Width = 95, MinWidth = 95, HeaderSort = false, Frozen = true)]
    [ColumnSettings(editable: true, locked: true)]
    public string ServiceField { get; set; }

    public DependencyListItem()
    {
    }

    /// <summary>
    /// Takes only author and tag names, not ids. The sequences are assigned by reference, so a lazy
    /// source sequence is enumerated again each time Authors or Tags is read. ServiceField stays
    /// null.
    /// </summary>
    public DependencyListItem(DependencyElementViewModel dependency)
    {
        Id = dependency.Id;
        FileType = dependency.FileType;
        Name = dependency.Name;
        Description = dependency.Description;
        LastVersion = dependency.LastVersion;
        Authors = dependency.AuthorsNames;
        Tags = dependency.TagsNames;
        CreatedOn = dependency.CreatedOn;
        ModifiedOn = dependency.ModifiedOn;
    }
}
