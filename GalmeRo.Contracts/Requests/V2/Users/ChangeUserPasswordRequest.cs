using System.ComponentModel.DataAnnotations;

namespace GalmeRo.Contracts.Requests.V2.Users;

/// <summary>
/// Represents a request to set the password from a user.
/// </summary>
public record ChangeUserPasswordRequest
{
    /// <summary>
    /// Gets the new password of the user.
    /// </summary>
    [Required]
    public required string NewPassword { get; init; }

    /// <summary>
    /// Gets a value indicating whether the new password must be changed on next login.
    /// </summary>
    [Required]
    public required bool PasswordChangeRequired { get; init; }
}
