/*
 * Re-validates robot licenses whose status is Valid or Expired and stores the new status, plus the
 * license type when validation returns one. Every change is made in one transaction, run as the
 * system user, and committed once.
 */
using GalmeRo.BusinessLogic.Abstractions.Services.License;
using GalmeRo.BusinessLogic.Abstractions.QuartzAbstractions;
using GalmeRo.Common.Common;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using EVVIVIO.Utilities.QLicenseCore;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Quartz;
using Master.Common;

namespace GalmeRo.BusinessLogic.QuartzJobs.BackgroundJobs;

[DisallowConcurrentExecution]
public class CheckRobotLicensesValidityJob(
    IMasterDatabaseFactory databaseFactory,
    ICompetitiveLicenseManager competitiveLicenseManager,
    IDateTimeProvider dateTimeProvider,
    ILogger<CheckRobotLicensesValidityJob> logger) : MasterJob<CheckRobotLicensesValidityJob>(Key, logger, dateTimeProvider)
{
	public static readonly JobKey Key = new("CheckRobotLicensesValidityJob", "masterServices");

	public override async Task Execute(IJobExecutionContext context)
    {
        await base.Execute(context);

        try
        {
            await databaseFactory.RunInTransactionAsync(
                async db =>
                {
                    // Licenses in any other status are never re-validated here. Expired ones are
                    // included, so they can return to Valid.
                    var robotLicenses = await db.FindAll<RobotLicense>(license =>
                            license.LicenseStatus == LicenseStatus.Valid || license.LicenseStatus == LicenseStatus.Expired)
                        .ToArrayAsync();

                    foreach (RobotLicense robotLicense in robotLicenses)
                    {
                        // A null validation result is recorded as Absent. From then on the license
                        // drops out of the filter above.
                        var licenseInfo = competitiveLicenseManager.ValidateRobotLicense(robotLicense)
                                          ?? new LicenseInfo { Status = LicenseStatus.Absent };
                        robotLicense.LicenseStatus = licenseInfo.Status;

                        // The stored LicenseType is left unchanged when validation returns no
                        // entity.
                        if (licenseInfo.Entity != null)
                            robotLicense.LicenseType = licenseInfo.Entity.LicenseType;

                        db.Update(robotLicense);
                    }

                    await db.CommitAsync();
                },
                SystemMasterUser.Create());
        }
        catch
        {
            // ignored
            // we catch errors silently in background job
        }
    }
}
