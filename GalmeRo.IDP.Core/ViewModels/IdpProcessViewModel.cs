using GalmeRo.Common.Enums;
using System;

namespace GalmeRo.IDP.Core.ViewModels;

/// <summary>
/// A recognition process with the counts of its files by state.
/// </summary>
public class IdpProcessViewModel
{
    public long Id { get; set; }

    public string Name { get; set; }

    public int TotalFilesCount { get; set; }

    public int NewFilesCount { get; set; }

    public int FilesInWorkCount { get; set; }

    public int FilesCompletedCount { get; set; }

    public int FilesErrorCount { get; set; }

    public IdpProcessStatus Status { get; set; }

    public DateTime CreatedOn { get; set; }

    public DateTime? ModifiedOn { get; set; }
}
