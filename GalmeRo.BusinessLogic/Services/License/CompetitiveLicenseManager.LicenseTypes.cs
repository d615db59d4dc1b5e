using GalmeRo.Common.Models.Enums;
using LicenseTypes = EVVIVIO.Utilities.QLicenseCore.LicenseTypes;

namespace GalmeRo.BusinessLogic.Services.License;

public partial class CompetitiveLicenseManager
{
    /// <summary>
    /// The licence types a requester may lock, in order of preference. Robots (agents and
    /// runners) take production licences first, the studio takes development licences first;
    /// an unknown requester gets none, so no licence matches it.
    /// </summary>
    private static LicenseTypes[] GetLicenseTypes(LicenseRequester requester) => requester switch
    {
        LicenseRequester.Agent or LicenseRequester.Runner => [LicenseTypes.Production, LicenseTypes.NFR, LicenseTypes.Trial],
        LicenseRequester.Studio => [LicenseTypes.Dev, LicenseTypes.NFR, LicenseTypes.Trial],
        _ => []
    };
}
