using System.ComponentModel.DataAnnotations;

using GalmeRo.Contracts.Models.Enums;

namespace GalmeRo.Contracts.Requests.V2.Users;

/// <summary>
/// Represents a request to create a new external authentication.
/// </summary>
public record AddExternalAuthenticationRequest
{
    /// <summary>
    /// Gets the type of the authentication to add.
    /// </summary>
    [Required]
    [EnumDataType(typeof(AuthenticationType))]
    public required AuthenticationType AuthenticationType { get; init; }

    /// <summary>
    /// Gets the unique identifier of the user at the external provider.
    /// </summary>
    [Required]
    public required string ExternalProviderUserId { get; init; }
}
