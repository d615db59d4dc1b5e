using System.ComponentModel.DataAnnotations;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.Entities;

/// <summary>
/// Class for logging of processes which are executed in the background
/// </summary>
public class BackgroundProcess : IEntity
{
    [Key]
    public long Id { get; set; }

    /// <summary>
    /// Type of the process
    /// </summary>
    public BackgroundAction Action { get; set; }

    /// <summary>
    /// User's identification
    /// </summary>
    [MaxLength(36)]
    public string? User { get; set; }

    /// <summary>
    /// Start of the process
    /// </summary>
    public DateTime CreateTime { get; set; }

    /// <summary>
    /// Update of the information about the process. Update occurs during the process of operation.
    /// </summary>
    public DateTime? StartTime { get; set; }

    /// <summary>
    /// Time of the process ending
    /// </summary>
    public DateTime? EndTime { get; set; }   

    /// <summary>
    /// Process's parameters
    /// </summary>
    public string? Settings { get; set; }

    /// <summary>
    /// If the instance of the process is running, an attempt will be made to restart it.
    /// </summary>
    public bool IsRepeatable { get; set; }

    /// <summary>
    /// Current state of the process
    /// </summary>
    public BackgroundProcessState State { get; set; }
    /// <summary>
    /// Concurrency token: a save fails if another writer changed the row since it was read, so two
    /// workers cannot both claim the same process.
    /// </summary>
    [Timestamp]
    public byte[]? RowVersion { get; set; }
}
