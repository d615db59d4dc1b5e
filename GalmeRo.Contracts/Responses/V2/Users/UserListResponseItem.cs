/*
 * One user row whose members are all required and init-only, so every value must be given when the
 * record is created. Roles and groups are wrapped in single-name records.
 */
namespace GalmeRo.Contracts.Responses.V2.Users;

public record UserListResponseItem
{
    public required string Id { get; init; }
    public required string Username { get; init; }
    public required string UserFullName { get; init; }
    public required bool IsActive { get; init; }
    public required List<UserRoleResponseItem> UserRoles { get; init; }
    public required List<UserGroupResponseItem> UserGroups { get; init; }
    public required string LastLoginIp { get; init; }
    /// <summary>
    /// Required but nullable: it must be assigned, though null is allowed.
    /// </summary>
    public required DateTime? LastLoginTime { get; init; }
    public required DateTime? LastPasswordChangeTime { get; init; }
}

public record UserGroupResponseItem(string GroupName);

public record UserRoleResponseItem(string RoleName);
