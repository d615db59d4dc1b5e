/*
 * Builds the data for a monitoring widget that splits robot licenses into free and busy. It counts
 * both groups from the master database and returns them as a green and a yellow chart item. Each
 * item's label is localized with its count and its share of the total. Only licenses with Valid
 * status are counted, so the total is the number of valid licenses. The two counts come from
 * separate queries run one after the other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;
using GalmeRo.Common.Common;
using GalmeRo.Common.Constants;
using GalmeRo.Common.Extensions;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Services.Abstractions.BlazorWidgetServices;
using GalmeRo.Common.ViewModels.BlazorComponents;
using EVVIVIO.Utilities.QLicenseCore;

namespace GalmeRo.BusinessLogic.Services.BlazorMonitoringWidgetServices;

public class LicensesWidgetService : ILicensesWidgetService
{
    private readonly IMasterDatabaseFactory _databaseFactory;

    /// <summary>
    /// Must be assigned before GetLicensesCurrentStateDataAsync is called, because every label is
    /// looked up through it.
    /// </summary>
    public IStringLocalizer Localizer { get; set; }

    public LicensesWidgetService(IMasterDatabaseFactory databaseFactory)
    {
        _databaseFactory = databaseFactory;
    }

    /// <summary>
    /// Returns two items: free first, then busy. Example: 3 valid licenses, one with an open
    /// utilization, one with only ended ones and one with none, give free 2 and busy 1. The total
    /// is 3, so each label gets its count and its percent of 3.
    /// </summary>
    public async Task<IEnumerable<MonitoringDataItem>> GetLicensesCurrentStateDataAsync(CancellationToken cancellationToken)
    {
        var licensesFreeCount = await GetLicensesFreeCountAsync(cancellationToken);
        var licensesBusyCount = await GetLicensesBusyCountAsync(cancellationToken);
        // Free and busy together cover every valid license, so their sum stands for all valid
        // licenses. The total is not read separately.
        var licensesTotalCount = licensesFreeCount + licensesBusyCount;
        return new MonitoringDataItem[]
               {
                       new() { Label = Localizer["MonitoringLicensesFree", licensesFreeCount, licensesFreeCount.ToPercentOfValue(licensesTotalCount)], Value = licensesFreeCount, Color = MonitoringSectorColor.Green },
                       new() { Label = Localizer["MonitoringLicensesBusy", licensesBusyCount, licensesBusyCount.ToPercentOfValue(licensesTotalCount)], Value = licensesBusyCount, Color = MonitoringSectorColor.Yellow }
               };
    }

    /// <summary>
    /// Counts Valid licenses that have no open utilization, meaning none with a null
    /// UtilizeEndTime. A license whose utilizations have all ended, or that has none, counts as
    /// free. The query runs through the factory under a system master user.
    /// </summary>
    private async Task<int> GetLicensesFreeCountAsync(CancellationToken cancellationToken)
    {
        return await _databaseFactory.QueryAsync<RobotLicense, int>(async robotLicenses =>
                                                                    {
                                                                        // The open-utilization filter is built as part of
                                                                        // the query, so the count is done in a single
                                                                        // database query that honors the cancellation token.
                                                                        var freeLicensesCount = await robotLicenses
                                                                                                      .Where(rl => (int)rl.LicenseStatus == (int)LicenseStatus.Valid)
                                                                                                      .Select(s => new
                                                                                                                   {
                                                                                                                           LicenseEntity = s,
                                                                                                                           ActiveUtilizations = s.LicenseUtilizations.Where(w => w.UtilizeEndTime == null)
                                                                                                                   })
                                                                                                      .CountAsync(l => !l.ActiveUtilizations.Any(), cancellationToken);
                                                                        return freeLicensesCount;
                                                                    },
                                              default,
                                              SystemMasterUser.Create());
    }

    /// <summary>
    /// Counts Valid licenses with at least one open utilization. It mirrors the free count with the
    /// Any test negated, so each valid license lands in exactly one of the two counts.
    /// </summary>
    private async Task<int> GetLicensesBusyCountAsync(CancellationToken cancellationToken)

    {
        return await _databaseFactory.QueryAsync<RobotLicense, int>(async robotLicenses =>
                                                                    {
                                                                        var busyLicensesCount = await robotLicenses
                                                                                                      .Where(rl => (int)rl.LicenseStatus == (int)LicenseStatus.Valid)
                                                                                                      .Select(s => new
                                                                                                                   {
                                                                                                                           LicenseEntity = s,
                                                                                                                           ActiveUtilizations = s.LicenseUtilizations.Where(w => w.UtilizeEndTime == null)
                                                                                                                   })
                                                                                                      .CountAsync(l => l.ActiveUtilizations.Any(), cancellationToken);
                                                                        return busyLicensesCount;
                                                                    },
                                              default,
                                              SystemMasterUser.Create());
    }
}
