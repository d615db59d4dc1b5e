using System.ComponentModel.DataAnnotations;

using Microsoft.AspNetCore.Mvc;

using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Contracts.Requests.V2.Users;

/// <summary>
/// Represents a request to lock a user.
/// </summary>
public record LockUserRequest
{
    /// <summary>
    /// Gets the user status of the user to be locked.
    /// </summary>
    [FromBody]
    [EnumDataType(typeof(UserStatus))]
    public required UserStatus UserStatus { get; init; }

    /// <summary>
    /// Gets the comment field that contains human readable information about the reason why the user has been locked.
    /// </summary>
    [FromBody]
    public required string Comment { get; init; }
}
