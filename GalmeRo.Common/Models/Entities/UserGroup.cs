using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.Entities;

/// <summary>
/// A group of users; members are UserGroupUser rows, group administrators UserGroupAdmin rows.
/// An Active Directory group is matched to the directory by Name.
/// </summary>
public class UserGroup : IEntity, IAuditableEntity
{
    [Key]
    public long Id { get; set; }

    public string Name { get; set; }

    public string? Description { get; set; }

    public bool IsActiveDirectoryGroup { get; set; }

    public bool UsePrivateItems { get; set; }

    /// <summary>
    /// Not stored; the name shown for the group.
    /// </summary>
    [NotMapped]
    public string DisplayName => Name;

    public List<UserGroupUser>? UserGroupUsers { get; set; }
    public List<UserGroupAdmin>? UserGroupAdmins { get; set; }
    public List<AccessGroupToUserGroup>? AccessGroupToUserGroups { get; set; }

    public DateTime CreatedOn { get; set; }
    public string? CreatedBy { get; set; }
    public DateTime? ModifiedOn { get; set; }
    public string? ModifiedBy { get; set; }
}
