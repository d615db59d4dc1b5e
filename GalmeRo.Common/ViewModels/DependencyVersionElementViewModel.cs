using GalmeRo.Common.Models.Entities;
using System;
using System.Collections.Generic;

namespace GalmeRo.Common.ViewModels;

/// <summary>
/// Projection of a version; Authors already holds names, and AuthorsId is int unlike the long ids
/// elsewhere.
/// </summary>
public sealed class DependencyVersionElementViewModel
{
    public long Id { get; set; }
    public string Version { get; set; }
    public DependencyLicense License { get; set; }
    public IEnumerable<string> Authors { get; set; }
    public IEnumerable<int> AuthorsId { get; set; }
    public DateTime CreatedOn { get; set; }
    public string CreatedBy { get; set; }
    public Guid? FileId { get; set; }
}
