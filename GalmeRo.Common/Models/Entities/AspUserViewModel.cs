/*
 * Two read-only projections of identity users and their roles, with init-only properties.
 * AspUserViewModel is keyed by the user's string id rather than by its numeric Id.
 * AspUserRoleViewModel is keyed by an integer Id and pairs a user with a role and optional claim
 * fields.
 */
using System.ComponentModel.DataAnnotations;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Common.Models.Entities;

public sealed class AspUserViewModel : IEntity
{
    [Key]
    public string UserId { get; init; }
    public string UserName { get; init; }
    public bool LockoutEnabled { get; init; }
    public string? Email { get; init; }
    public DateTimeOffset? LockoutEnd { get; init; }
    public long Id { get; init; }
}

public sealed class AspUserRoleViewModel
{
    [Key]
    public int Id { get; init; }
    public string UserId { get; init; }
    public string RoleId { get; init; }
    public string UserName { get; init; }
    public string? UserEmail { get; init; }
    public string? ClaimType { get; init; }
    public string? ClaimValue { get; init; }
    public string? RoleName { get; init; }
}
