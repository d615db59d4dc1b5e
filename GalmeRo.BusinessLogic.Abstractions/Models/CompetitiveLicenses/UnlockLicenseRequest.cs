/*
 * Immutable request record carrying one license identifier string and a user name.
 */
namespace GalmeRo.BusinessLogic.Abstractions.Models.CompetitiveLicenses;

public record UnlockLicenseRequest(string LicenseUid, string UserName);
