using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.Entities;

public class ConnectedHost : IAuditableEntity
{
    [Key]
    public long Id { get; set; }
    public Guid Key { get; set; }
    public long HostId { get; set; }
    public Host Host { get; set; }

    [MaxLength(50)]
    public string HostVersion { get; set; }

    public string? HostInfo { get; set; }
    public bool IsAwaitingReconnection { get; set; }

    /// <summary>
    /// Represents the last time a ping was received from the host.
    /// Stores the timestamp in ticks as a nullable long.
    /// Can be used to track the host's availability and connection status.
    /// Also serves as indicator of connected Agents (Desktop client instances)
    /// </summary>
    public long? LastPing { get; set; }

    /// <summary>
    /// Throws if HostVersion is set but is not a valid version string.
    /// </summary>
    [NotMapped]
    public NuGet.Versioning.NuGetVersion? Version
        => string.IsNullOrEmpty(HostVersion) ? null : new NuGet.Versioning.NuGetVersion(HostVersion);

    public DateTime CreatedOn { get; set; }
    public string CreatedBy { get; set; }
    public DateTime? ModifiedOn { get; set; }
    public string? ModifiedBy { get; set; }

    /// <summary>
    /// Ticks of local time, not UTC; readers of LastPing must compare against the same clock.
    /// </summary>
    public void UpdatePing() => LastPing = DateTimeOffset.Now.Ticks;
}
