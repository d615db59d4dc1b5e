/*
 * Identifies which client requests a license; values start at 1, so zero matches no member.
 */
namespace GalmeRo.Common.Models.Enums;

public enum LicenseRequester
{
    Agent = 1,
    Studio = 2,
    Runner = 3
}
