using System.ComponentModel.DataAnnotations;

namespace GalmeRo.Contracts.Requests.V2.Users;

/// <summary>
/// Represents a request constructed for the user update.
/// </summary>
public record UpdateMasterUserRequest
{
    /// <summary>
    /// Gets the new user name of the user.
    /// </summary>
    [Required]
    [RegularExpression("^[a-zA-Z0-9-\\._@+]*$")]
    public required string UserName { get; set; }

    /// <summary>
    /// Gets the email address of the user.
    /// </summary>
    [Required]
    [EmailAddress]
    public required string Email { get; set; }

    /// <summary>
    /// Gets the roles that shall be assigned to the user.
    /// </summary>
    /// <remarks>
    /// At least one role must be assigned. Role strings must be denoted as following strings (Example Administration --> C_MU_Administration).
    /// The available roles can be obtained by <see cref="Feature.Query_All_Roles" />.
    /// </remarks>
    [Required]
    [MinLength(1)]
    public required List<string> UserRoles { get; set; }

    /// <summary>
    /// Gets the IDs of user group memberships that shall be assigned to the user. 
    /// </summary>
    /// <remarks>
    /// This list can be left empty if no user group membership shall be assigned.
    /// </remarks>
    public required List<long> UserGroups { get; set; } = [];
}
