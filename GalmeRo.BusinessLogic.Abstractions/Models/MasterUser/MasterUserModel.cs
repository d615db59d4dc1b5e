/*
 * Carries the data for a master user: name, email, a password with ConfirmPassword, status, role
 * names and group ids, and every property is required, so each initializer must set all eight.
 */
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Abstractions.Models.MasterUser;

public record MasterUserModel
{
    public required string UserName { get; set; }
    public required string Email { get; set; }
    public required string Password { get; set; }
    public required string ConfirmPassword { get; set; }
    public required bool PasswordChangeRequired { get; set; }
    public required UserStatus Status { get; set; }
    public required List<string> UserRoles { get; set; }
    public required List<long> UserGroups { get; set; }
}
