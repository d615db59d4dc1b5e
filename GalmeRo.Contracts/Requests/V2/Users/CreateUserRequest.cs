using System.ComponentModel.DataAnnotations;

using GalmeRo.Contracts.Models;

namespace GalmeRo.Contracts.Requests.V2.Users;

/// <summary>
/// Represents a DTO (Data Transfer Object) used to create a new user in the EVVIVIO system.
/// </summary>
public record CreateUserRequest : MasterUserApiModel
{
}
