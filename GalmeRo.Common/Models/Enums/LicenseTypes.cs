/*
 * Classifies licenses; Unknown is zero, the default for an unset value.
 */
namespace GalmeRo.Common.Models.Enums;

public enum LicenseTypes
{
    Unknown,
    Production,
    Dev,
    Trial,
    NFR
}
