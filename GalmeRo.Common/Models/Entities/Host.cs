using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.Entities;

/// <summary>
/// Machine that runs agents. Its access group lives on <see cref="HostFacade"/> /
/// <see cref="HostAdminFacade"/>, which share its Id. Deletion is soft.
/// </summary>
public class Host : ILookupEntityNew, IAuditableEntity, IEntity, ISoftDelete
{
    /// <summary>
    /// Private constructor kept for Entity Framework materialisation; application code must supply
    /// the Key.
    /// </summary>
    private Host()
    {
    }

    public Host(Guid key)
    {
        Key = key;
    }

    [Key]
    public long Id { get; set; }

    public string Name { get; set; }

    public Guid Key { get; private set; }

    public string? Description { get; set; }

    public bool WithCredential { get; set; }

    public int? ScreenWidth { get; set; }

    public int? ScreenHeight { get; set; }

    /// <summary>
    /// Maximum number of agents on this host.
    /// </summary>
    public int AgentsLimit { get; set; }

    [NotMapped]
    public string ClientId => Id.ToString();

    public DateTime CreatedOn { get; set; }
    public string CreatedBy { get; set; }
    public DateTime? ModifiedOn { get; set; }
    public string? ModifiedBy { get; set; }

    public bool IsDeleted { get; set; }
    public DateTime? DeletedAt { get; set; }
}
