/*
 * Immutable record pairing a license identifier string with a license file string.
 */
namespace GalmeRo.BusinessLogic.Abstractions.Models.CompetitiveLicenses;

public record CompetitiveLicense(string LicenseUid, string LicenseFile);
