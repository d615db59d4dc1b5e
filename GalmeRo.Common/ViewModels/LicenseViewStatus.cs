/*
 * Two-state license display status with explicit values; Valid is 0, so it is the default.
 */
namespace GalmeRo.Common.ViewModels;

public enum LicenseViewStatus
{
    Valid = 0,
    Invalid = 1,
}
