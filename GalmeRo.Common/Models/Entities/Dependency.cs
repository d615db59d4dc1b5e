/*
 * Describes a uniquely named dependency of a given file type, with its versions, tags and audit
 * fields. CurrentVersionId is a plain number with no navigation property here, and the creator and
 * modifier identifiers are limited to 36 characters.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.EntityFrameworkCore;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Models.Interfaces;
namespace GalmeRo.Common.Models.Entities;

[Index(nameof(Name), IsUnique = true)]
public class Dependency : IAuditableEntity
{
    public long Id { get; set; }
    public FileType FileType { get; set; }
    [MaxLength(100)]
    public string Name { get; set; }
    public string? Description { get; set; }
    public long CurrentVersionId { get; set; }
    public List<DependencyVersion>? Versions { get; set; }
    public List<DependencyToTag>? DependenciesTags { get; set; }
    public DateTime CreatedOn { get; set; }
    [MaxLength(36)]
    public string CreatedBy { get; set; }
    public DateTime? ModifiedOn { get; set; }
    [MaxLength(36)]
    public string? ModifiedBy { get; set; }
}
