/*
 * Request record holding a user name and a requester; LicenseIds is null when callers omit it.
 */
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Abstractions.Models.CompetitiveLicenses;

public record CompetitiveLicenseRequest(
    string UserName,
    LicenseRequester Requester,
    IEnumerable<long> LicenseIds = null);
