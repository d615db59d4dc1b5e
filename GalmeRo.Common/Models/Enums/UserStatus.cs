/*
 * User account state; Blocked is zero, so an unset value reads as Blocked.
 */
namespace GalmeRo.Common.Models.Enums;

public enum UserStatus
{
    Blocked,
    Active
}
