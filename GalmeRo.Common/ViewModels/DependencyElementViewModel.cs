/*
 * Carries one dependency with its file type, latest version, author and tag data as separate id
 * and name sequences, and its creation and modification times.
 */
using GalmeRo.Common.Enums;
using System;
using System.Collections.Generic;

namespace GalmeRo.Common.ViewModels;

public sealed class DependencyElementViewModel
{
    public long Id { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public FileType FileType { get; set; }
    public string LastVersion { get; set; }
    /// <summary>
    /// DependencyListItem takes only the name sequences, not these ids.
    /// </summary>
    public IEnumerable<long> AuthorsId { get; set; }
    public IEnumerable<string> AuthorsNames { get; set; }
    public IEnumerable<long> TagsId { get; set; }
    public IEnumerable<string> TagsNames { get; set; }
    public DateTime CreatedOn { get; set; }
    public DateTime? ModifiedOn { get; set; }
}
