using GalmeRo.Common.Enums;
using System;

namespace GalmeRo.IDP.Core.ViewModels;

/// <summary>
/// A queue item of a process with the name of its file.
/// </summary>
public class IdpQueueItemViewModel
{
    public long IdpQueueItemId { get; set; }

    public Guid Guid { get; set; }

    public long IdpFileId { get; set; }

    public string FileName { get; set; }

    public DateTime CreatedDate { get; set; }

    public DateTime? FinishedDate { get; set; }

    public IdpQueueItemStatus? Status { get; set; }
}
