/*
 * Two entities that share the agent's key through a PK/FK relation and attach an optional access
 * group to an agent. AgentFacade carries the agent read and admin permissions and exposes the
 * agent name for lookups, so Agent must be loaded before Name is read. AgentAdminFacade links the
 * same agent to its facade.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Models.Attributes;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.Entities;

[Permission(PermissionEnum.AgentRead, PermissionEnum.AdminAgentCreate, PermissionEnum.AdminAgentUpdate, PermissionEnum.AdminAgentDelete)]
public class AgentFacade : IEntity, IRestrictedEntity, ILookupEntityNew
{
    [Key]
    public long Id { get; set; }

    public Agent Agent { get; set; } = null!; //PK/FK relation

    [NotMapped]
    public string Name => Agent.Name;

    public long? AccessGroupId { get; set; }

    public AccessGroup AccessGroup { get; set; } = null!;
}

public class AgentAdminFacade : IEntity
{
    [Key]
    public long Id { get; set; }

    public Agent Agent { get; set; } = null!; //PK/FK relation

    public long? AccessGroupId { get; set; }

    public AccessGroup AccessGroup { get; set; } = null!;

    public AgentFacade Facade { get; set; } = null!;
}
