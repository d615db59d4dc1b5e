/*
 * Turns an Idp process query result into a list row by copying its identity, name, file counters,
 * status and timestamps one to one. Nothing is derived: the five file counts arrive precomputed
 * and are copied as given, so TotalFilesCount is whatever the result holds rather than a sum of
 * the others. The parameterless constructor leaves every property at its default, with the counts
 * at zero and Name null.
 */
using GalmeRo.Common.Enums;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Models.CustomQueryModels;

namespace GalmeRo.Common.ViewModels.Lists;

[ColumnSettings(FilterElements.SearchTerm)]
public sealed class IdpProcessListItem
{
    public IdpProcessListItem() { }

    public IdpProcessListItem(IdpProcessCustomQueryResultItem idpProcess)
    {
        Id = idpProcess.Id;
        Name = idpProcess.Name;
        TotalFilesCount = idpProcess.TotalFilesCount;
        NewFilesCount = idpProcess.NewFilesCount;
        FilesInWorkCount = idpProcess.FilesInWorkCount;
        FilesCompletedCount = idpProcess.FilesCompletedCount;
        FilesErrorCount = idpProcess.FilesErrorCount;
        Status = idpProcess.Status;
        CreatedOn = idpProcess.CreatedOn;
        ModifiedOn = idpProcess.ModifiedOn;
    }

    [ColumnDefinition(Frozen = true, Visible = false)]
    public long Id { get; set; }

    [ColumnDefinition(Frozen = true)]
    [ColumnSettings(false, false, HidingDisabled = true)]
    public string Name { get; set; }

    [ColumnDefinition]
    public int TotalFilesCount { get; set; }

    [ColumnDefinition]
    public int NewFilesCount { get; set; }

    [ColumnDefinition]
    public int FilesInWorkCount { get; set; }

    [ColumnDefinition]
    public int FilesCompletedCount { get; set; }

    [ColumnDefinition]
    public int FilesErrorCount { get; set; }

    [ColumnDefinition]
    public IdpProcessStatus Status { get; set; }

    [ColumnDefinition(Width = 150)]
    public DateTime CreatedOn { get; set; }

    [ColumnDefinition(Width = 150)]
    public DateTime? ModifiedOn { get; set; }

    /// <summary>
    /// ServiceField is not set by either constructor, so it stays null unless it is assigned later.
    /// </summary>
    [ColumnDefinition(Width = 100, MinWidth = 100, HeaderSort = false, Frozen = true)]
    [ColumnSettings(searchDisabled: true, sortingDisabled: true)]
    public string ServiceField { get; set; }
}
