/*
 * Row model for a dependency's version list. It is built either from a DependencyVersion entity or
 * from a DependencyVersionElementViewModel. Both paths reduce the license to a DictionaryItem
 * holding only its id and name, or null when the version has no license.
 */
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalmeRo.Common.ViewModels;

[ColumnSettings(FilterElements.SearchTerm, true, false, false)]
public sealed class DependencyVersionListItem
{
    public DependencyVersionListItem() { }

    public DependencyVersionListItem(DependencyVersion version)
    {
        Id = version.Id;
        Version = version.Version;
        CreatedOn = version.CreatedOn;
        CreatedBy = version.CreatedBy;
        License = version.License is null ? null : new DictionaryItem(version.License);
        // Select is deferred, so author names are read from DependencyVersionsAuthors each time
        // Authors is enumerated. Each link's DependencyAuthor must be loaded and non-null by then,
        // or enumeration throws.
        Authors = version.DependencyVersionsAuthors.Select(p => p.DependencyAuthor.Name);
        FileId = version.FileId;
    }

    public DependencyVersionListItem(DependencyVersionElementViewModel version)
    {
        Id = version.Id;
        Version = version.Version;
        CreatedOn = version.CreatedOn;
        CreatedBy = version.CreatedBy;
        License = version.License is null ? null : new DictionaryItem(version.License);
        Authors = version.Authors;
        FileId = version.FileId;
    }

    [ColumnDefinition(Visible = false)]
    public long Id { get; set; }

    [ColumnDefinition]
    [ColumnSettings(editable: true)]
    public string Version { get; set; }

    [ColumnDefinition]
    [ColumnSettings(false, false, FastFilter = FilterElements.DependencyLicense)]
    public DictionaryItem License { get; set; }

    [ColumnDefinition(HeaderSort = false)]
    [ColumnSettings(false, false, FastFilter = FilterElements.DependencyAuthor)]
    public IEnumerable<string> Authors { get; set; }
      
    /// <summary>
    /// Hidden in the grid but still filled by both constructors.
    /// </summary>
    [ColumnDefinition(Visible = false)]
    [ColumnSettings(false, false)]
    public DateTime CreatedOn { get; set; }

    [ColumnDefinition]
    [ColumnSettings(false, false)]
    public string CreatedBy { get; set; }

    [ColumnDefinition(Visible = false)]
    public Guid? FileId { get; set; }
      
    [ColumnDefinition(Width = 95, MinWidth = 95, HeaderSort = false, Frozen = true)]
    [ColumnSettings(editable: true, locked: true)]
    public string ServiceField { get; set; }
}
