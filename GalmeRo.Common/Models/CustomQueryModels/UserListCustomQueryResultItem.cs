/*
 * Immutable user list row in which Id, UserName and IsActive are required. Because it is a record,
 * equality on the two name lists compares list references, not their contents.
 */
namespace GalmeRo.Common.Models.CustomQueryModels;

public record UserListCustomQueryResultItem
{
    public required Guid Id { get; init; }

    public required string UserName { get; init; }

    public string UserFullName { get; init; }

    public string Email { get; init; }

    public required bool IsActive { get; init; }

    public string LastLoginIpAddress { get; init; }

    public DateTime? LastLoginTime { get; init; }

    public DateTime? LastPasswordChangeTime { get; init; }

    public List<string> UserRoleNames { get; init; }

    public List<string> UserGroupNames { get; init; }
}
