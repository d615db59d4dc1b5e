using System.ComponentModel.DataAnnotations;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.Entities;

/// <summary>
/// Interface settings of one user (the identity user's Guid); one row per user.
/// </summary>
public class UserSettings : IEntity
{
    [Key]
    public long Id { get; set; }

    public Guid UserId { get; set; }

    public bool ShowAgentSubmenu { get; set; }
    public bool ShowTaskSubmenu { get; set; }
    public bool ShowBpmSubmenu { get; set; }
    public bool ShowIdpSubmenu { get; set; }
    public bool ShowRobotLicenseSubmenu { get; set; }
    public bool NavBarCollapsed { get; set; }
}
