/*
 * Stores a dashboard settings string for a user identifier of at most 36 characters.
 */
using System.ComponentModel.DataAnnotations;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.Entities;

public class DashboardSetting : IEntity
{
    [Key]
    public long Id { get; set; }

    [MaxLength(36)]
    public string User { get; set; }
    public string DashboardSettings { get; set; }
}
