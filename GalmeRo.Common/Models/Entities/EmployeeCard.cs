using System.ComponentModel.DataAnnotations;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.Entities;

/// <summary>
/// Employee data of a user account, one card per user.
/// </summary>
public class EmployeeCard : IEntity
{
    /// <summary>
    /// The identity user id is the key; Id was added later without value generation.
    /// </summary>
    [Key]
    public string IdentityUserId { get; set; }

    public long Id { get; set; }

    public string? EmployeeId { get; set; }

    public string? EmployeeFullName { get; set; }

    public string? DepartmentName { get; set; }

    public string? DepartmentId { get; set; }
}
