using System.ComponentModel.DataAnnotations;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Models.Attributes;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.Entities;

[Permission(PermissionEnum.HostRead, PermissionEnum.AdminHostCreate, PermissionEnum.AdminHostUpdate, PermissionEnum.AdminHostDelete)]
public class HostFacade : IEntity, IRestrictedEntity
{
    [Key]
    public long Id { get; set; }

    /// <summary>
    /// Shares its key with Host, giving a one-to-one view used for permission filtering.
    /// </summary>
    public Host Host { get; set; } = null!; //PK/FK relation

    /// <summary>
    /// Null means the host is not restricted to an access group.
    /// </summary>
    public long? AccessGroupId { get; set; }

    public AccessGroup AccessGroup { get; set; } = null!;
}

public class HostAdminFacade : IEntity
{
    [Key]
    public long Id { get; set; }

    public Host Host { get; set; } = null!; //PK/FK relation

    public long? AccessGroupId { get; set; }

    public AccessGroup AccessGroup { get; set; } = null!;

    /// <summary>
    /// Admin view of the same host, linked back to the read-side facade.
    /// </summary>
    public HostFacade Facade { get; set; } = null!;
}
