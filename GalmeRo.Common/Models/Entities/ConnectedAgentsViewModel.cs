using System.ComponentModel.DataAnnotations;
namespace GalmeRo.Common.Models.Entities;

/// <summary>
/// Messaging details for each AgentHub (SignalR) instance
/// </summary>
public sealed class ConnectedAgentsViewModel
{
    /// <summary>
    /// One row per host, keyed by HostId.
    /// </summary>
    [Key]
    public long HostId { get; set; }
    /// <summary>
    /// Count of connected agents from all Agents Hubs
    /// </summary>
    public int ConnectedAgentsCount { get; set; }
}
