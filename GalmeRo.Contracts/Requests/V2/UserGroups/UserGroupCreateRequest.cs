using System.ComponentModel.DataAnnotations;

using GalmeRo.Contracts.Models;

namespace GalmeRo.Contracts.Requests.V2.UserGroups;

/// <summary>
/// Represents a request that is constructed for a user group create operation.
/// </summary>
public record UserGroupCreateRequest : UserGroupApiModel
{
}
