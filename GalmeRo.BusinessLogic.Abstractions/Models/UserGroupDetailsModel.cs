/*
 * Mutable model carrying a user group's id, name and role name.
 */
namespace GalmeRo.BusinessLogic.Abstractions.Models;

public class UserGroupDetailsModel
{
    public long Id { get; set; }
    public string? Name { get; set; }
    public string? RoleName { get; set; }
}
