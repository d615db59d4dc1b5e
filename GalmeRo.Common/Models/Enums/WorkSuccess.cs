/*
 * How much of a work run succeeded, with Undefined first at zero.
 */
namespace GalmeRo.Common.Models.Enums;

public enum WorkSuccess
{
    Undefined,
    Full,
    Partial,
    None,
}
