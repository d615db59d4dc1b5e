using System.ComponentModel.DataAnnotations;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.Entities;

/// <summary>
/// A connection session of an agent; DisconnectTime is null while the session is open.
/// </summary>
public class AgentSession : IEntity
{
    [Key]
    public long Id { get; set; }

    public DateTime? DisconnectTime { get; set; }
}
