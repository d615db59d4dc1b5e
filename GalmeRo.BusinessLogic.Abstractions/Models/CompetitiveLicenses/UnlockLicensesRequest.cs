/*
 * Request record carrying only a user name, with no license identifier given.
 */
namespace GalmeRo.BusinessLogic.Abstractions.Models.CompetitiveLicenses;

public record UnlockLicensesRequest(string UserName);
