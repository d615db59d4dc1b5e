using System.ComponentModel.DataAnnotations;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.Entities;

/// <summary>
/// A user (the identity user's Guid) who administers a user group.
/// </summary>
public class UserGroupAdmin : IEntity
{
    [Key]
    public long Id { get; set; }
    public long UserGroupId { get; set; }
    public virtual UserGroup UserGroup { get; set; }
    public Guid UserId { get; set; }
}
