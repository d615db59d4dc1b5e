using Microsoft.EntityFrameworkCore;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.Entities;

/// <summary>
/// Membership of a user (the identity user's Guid) in a user group. Keyed on the pair, so a user
/// is in a group at most once; Id is not part of the key.
/// </summary>
[PrimaryKey(nameof(UserGroupId), nameof(UserId))]
public class UserGroupUser : IEntity
{
    public long Id { get; set; }
    public long UserGroupId { get; set; }
    public virtual UserGroup UserGroup { get; set; }
    public Guid UserId { get; set; }
}
