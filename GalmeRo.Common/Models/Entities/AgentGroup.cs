/*
 * Defines agent groups and the join entity that places agents in them, along with each group's
 * links to access groups. Groups are indexed by name, but the index is not unique, so names may
 * repeat. AgentGroupAgent is keyed by group and agent ids, so an agent joins a given group at most
 * once, and its own Id is not part of that key.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.EntityFrameworkCore;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.Entities;

[Index(nameof(Name))]
public class AgentGroup : IEntity, ILookupEntityNew, IAuditableEntity
{
    [Key]
    public long Id { get; set; }

    [MaxLength(450), Required]
    public string Name { get; set; }

    public string? Description { get; set; }
    public List<Agent> Agents { get; set; }
    public List<AgentGroupAgent> AgentGroupAgents { get; set; }
    public List<AccessGroup> AccessGroups { get; set; }
    public List<AccessGroupToAgentGroup> AccessGroupToAgentGroups { get; set; }
    public DateTime CreatedOn { get; set; }
    public string CreatedBy { get; set; }
    public DateTime? ModifiedOn { get; set; }
    public string? ModifiedBy { get; set; }
}

[PrimaryKey(nameof(AgentGroupId), nameof(AgentId))]
public class AgentGroupAgent : IEntity
{
    public long Id { get; set; }
    public long AgentGroupId { get; set; }
    public virtual AgentGroup AgentGroup { get; set; }
    public long AgentId { get; set; }
    public virtual Agent Agent { get; set; }
}
