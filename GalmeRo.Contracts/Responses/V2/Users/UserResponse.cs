/*
 * User profile response holding the name, email, privacy flag and access groups, with each group
 * given as an id and a name.
 */
namespace GalmeRo.Contracts.Responses.V2.Users;

public class UserResponse
{
    public required string UserName { get; set; }
    public required string Email { get; set; }
    public required List<AccessGroupResponseItem> AccessGroups { get; init; }
    public required bool IsPrivate { get; init; }
}

public record AccessGroupResponseItem(long Id, string GroupName);
