using System.ComponentModel.DataAnnotations;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.Entities;

/// <summary>
/// Time of the last action of an identity user, used to lock inactive users.
/// </summary>
public class UserActivity : IEntity
{
    [Key]
    public long Id { get; set; }

    public string IdentityUserId { get; set; }

    public DateTime LastActivity { get; set; }
}
