using System.ComponentModel.DataAnnotations;

using GalmeRo.Contracts.Models;

namespace GalmeRo.Contracts.Requests.V2.UserGroups;

/// <summary>
/// Represents a request that is constructed for a user group update operation.
/// </summary>
public record UserGroupUpdateRequest : UserGroupApiModel
{
}
