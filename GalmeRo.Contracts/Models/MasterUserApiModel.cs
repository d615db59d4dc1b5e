using System.ComponentModel.DataAnnotations;

using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Contracts.Models;

/// <summary>
/// The fields of a user account as sent to create it.
/// </summary>
public abstract record MasterUserApiModel
{
    [Required]
    [RegularExpression("^[a-zA-Z0-9-\\._@+]*$")]
    public required string UserName { get; set; }

    [Required]
    [EmailAddress]
    public required string Email { get; set; }

    [Required]
    public required string Password { get; set; }

    /// <summary>
    /// Carried separately so that it can be compared with Password.
    /// </summary>
    [Required]
    public required string ConfirmPassword { get; set; }

    [Required]
    public required bool PasswordChangeRequired { get; set; }

    [EnumDataType(typeof(UserStatus))]
    public required UserStatus Status { get; set; }

    /// <summary>
    /// At least one role must be assigned, denoted like C_MU_Administration.
    /// </summary>
    [Required]
    [MinLength(1)]
    public required List<string> UserRoles { get; set; }

    /// <summary>
    /// IDs of the user groups to assign; may be empty.
    /// </summary>
    public required List<long> UserGroups { get; set; } = [];
}
