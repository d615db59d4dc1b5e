using System.ComponentModel.DataAnnotations;

using GalmeRo.Contracts.Models.Enums;

namespace GalmeRo.Contracts.Requests.V2.Users;

/// <summary>
/// Represents a request to remove an external authentication.
/// </summary>
public record RemoveAuthenticationRequest
{
    /// <summary>
    /// Gets the type of the authentication to remove.
    /// </summary>
    [Required]
    [EnumDataType(typeof(AuthenticationType))]
    public required AuthenticationType AuthenticationType { get; init; }
}
