using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Microsoft.EntityFrameworkCore;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.Entities;

/// <summary>
/// Class for logging actions of admin
/// </summary>
public class AdminHistory : IEntity {
    /// <summary>
    /// Browsable(false) hides the key from generated grids and editors.
    /// </summary>
    [Key, Browsable(false)]
    public long Id { get; set; }

    /// <summary>
    /// Admin identification
    /// </summary>
    public Guid UserId { get; set; }

    /// <summary>
    /// Action's time
    /// </summary>
    public DateTime ActionTime { get; set; }

    /// <summary>
    /// Shows whether the action was successful or not
    /// </summary>
    public bool Status { get; set; }

    /// <summary>
    /// Comment
    /// </summary>
    public string? Comment { get; set; }
}
