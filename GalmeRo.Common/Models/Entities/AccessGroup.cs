/*
 * Defines an access group and two join entities that link it to user groups and agent groups in
 * many-to-many relations mapped by Entity Framework Core. AccessGroup holds both the direct group
 * lists and the lists of join rows, so either side can be reached straight away or through the
 * link row. Each join row is keyed by its pair of foreign keys, so an access group links to a
 * given group at most once.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Master.Models.Enums;
using Microsoft.EntityFrameworkCore;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.Entities;

[Index(nameof(Name))]
public class AccessGroup : IEntity, ILookupEntityNew, IAuditableEntity
{
    [Key, Browsable(false)]
    public long Id { get; set; }

    [MaxLength(450), Required]
    [Display(Name = "Name")]
    public string Name { get; set; }

    [Display(Name = "Description")]
    public string? Description { get; set; }
    public List<UserGroup>? UserGroups { get; set; }
    public DateTime CreatedOn { get; set; }
    public string CreatedBy { get; set; }
    public DateTime? ModifiedOn { get; set; }
    public string? ModifiedBy { get; set; }
    public List<AccessGroupToUserGroup>? AccessGroupToUserGroups { get; set; }
    public List<AgentGroup>? AgentGroups { get; set; }
    public List<AccessGroupToAgentGroup>? AccessGroupToAgentGroups { get; set; }
}

/// <summary>
/// The key is the two foreign keys together; the separate Id property is not part of it.
/// </summary>
[PrimaryKey(nameof(AccessGroupId), nameof(AgentGroupId))]
public class AccessGroupToAgentGroup : IEntity
{
    public long Id { get; set; }
    public long AccessGroupId { get; set; }
    public virtual AccessGroup AccessGroup { get; set; }
    public long AgentGroupId { get; set; }
    public virtual AgentGroup AgentGroup { get; set; }
}

[PrimaryKey(nameof(AccessGroupId), nameof(UserGroupId))]
public class AccessGroupToUserGroup : IEntity
{
    public long Id { get; set; }
    public long AccessGroupId { get; set; }
    public virtual AccessGroup AccessGroup { get; set; }
    public long UserGroupId { get; set; }
    public virtual UserGroup UserGroup { get; set; }
    /// <summary>
    /// Each user-group link must carry a role identifier; agent-group links have none.
    /// </summary>
    [Required]
    public Guid RoleId { get; set; }
}
