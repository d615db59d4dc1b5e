/*
 * Init-only update data with user name, email, role names and group ids, all required when the
 * object is created.
 */
namespace GalmeRo.BusinessLogic.Abstractions.Models.MasterUser;


public record MasterUserUpdateModel
{
    public required string UserName { get; init; }

    public required string Email { get; init; }
        
    public required List<string> UserRoles { get; init; }

    public required List<long> UserGroups { get; init; }
}
