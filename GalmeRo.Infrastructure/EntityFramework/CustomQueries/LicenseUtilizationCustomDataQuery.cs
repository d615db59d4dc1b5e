/*
 * Builds a read-only query that lists license utilization records with their robot license data
 * and the name of the work definition of each work item that used them. Because it is a left join,
 * a utilization with no work items still yields one row, and one used by three work items yields
 * three rows.
 */
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Microsoft.FeatureManagement;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.Infrastructure.EntityFramework.CustomQueries;

internal sealed class LicenseUtilizationCustomDataQuery : CustomDataQueryBase<LicenseUtilizationCustomQueryResultItem>
{
    public LicenseUtilizationCustomDataQuery(IFeatureManager featureManager)
        : base(featureManager)
    {
    }

    protected override IQueryable<LicenseUtilizationCustomQueryResultItem> QueryInternal()
    {
        var licences = _dbContext.Set<LicenseUtilization>().Include(license => license.RobotLicense);
        var workItems = _dbContext.Set<WorkItem>().Include(wi => wi.WorkDefinition);

        // GroupJoin followed by SelectMany over DefaultIfEmpty forms the LINQ left outer join; for
        // a license that no work item references through LicenseUtilizationId, workItem has no
        // value and WorkDefentionName comes back null.
        var data = licences
            .GroupJoin(
                workItems,
                license => license.Id,
                workItem => workItem.LicenseUtilizationId,
                (license, grouping) => new { license, grouping })
            .SelectMany(t => t.grouping.DefaultIfEmpty(),
                (h, workItem) => new LicenseUtilizationCustomQueryResultItem()
                {
                    Id = h.license.Id,
                    LicenseUid = h.license.RobotLicense.LicenseUid,
                    RobotLicense = h.license.RobotLicense,
                    LicenseName = h.license.RobotLicense.Name,
                    UserId = h.license.UserId,
                    UtilizeStartTime = h.license.UtilizeStartTime,
                    UtilizeEndTime = h.license.UtilizeEndTime,
                    LicenseRequester = h.license.LicenseRequester,
                    WorkDefentionName = workItem.WorkDefinition.Name,
                }).AsNoTracking();

        return data;
    }
}
