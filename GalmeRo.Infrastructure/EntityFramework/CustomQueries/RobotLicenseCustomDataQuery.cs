/*
 * Builds the robot licence list as an IQueryable on the base class's _dbContext. It copies the
 * licence columns and the AccessGroup entity and attaches the licence's utilizations, ordered by
 * Id, as a nested list. For each utilization, a correlated subquery looks up a work item whose
 * LicenseUtilizationId equals the utilization's Id and takes its WorkDefinitionId.
 */
using Microsoft.FeatureManagement;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.Infrastructure.EntityFramework.CustomQueries;

/// <summary>
/// The long? cast in that subquery makes FirstOrDefault give null instead of 0 when no work item
/// uses the utilization. If several work items use it, the subquery has no ordering, so which one's
/// WorkDefinitionId is taken is not fixed.
/// </summary>
internal sealed class RobotLicenseCustomDataQuery : CustomDataQueryBase<RobotLicenseCustomQueryResultItem>
{
    /// <summary>
    /// Only passes the feature manager on to CustomDataQueryBase.
    /// </summary>
    public RobotLicenseCustomDataQuery(IFeatureManager featureManager)
        : base(featureManager)
    {
    }

    /// <summary>
    /// Lists the robot licences with their access group and their utilizations in order, each with
    /// the work definition of the work item that used it.
    /// </summary>
    protected override IQueryable<RobotLicenseCustomQueryResultItem> QueryInternal() => _dbContext.Set<RobotLicense>()
        .Select(license => new RobotLicenseCustomQueryResultItem
        {
            Id = license.Id,
            Name = license.Name,
            LicenseFile = license.LicenseFile,
            LicenseUid = license.LicenseUid,
            ExpirationDateStart = license.ExpirationDateStart,
            ExpirationDateEnd = license.ExpirationDateEnd,
            LicenseHash = license.LicenseHash,
            LicenseType = license.LicenseType,
            LicenseStatus = license.LicenseStatus,
            IsFree = license.IsFree,
            RowVersion = license.RowVersion,
            AccessGroup = license.AccessGroup,
            AccessGroupId = license.AccessGroupId,
            LicenseUtilizations = license.LicenseUtilizations
                .OrderBy(utilization => utilization.Id)
                .Select(utilization => new LicenseUtilizationCustomQueryItem
                {
                    Id = utilization.Id,
                    RobotLicenseId = utilization.RobotLicenseId,
                    WorkDefinitionId = _dbContext.Set<WorkItem>()
                        .Where(workItem => workItem.LicenseUtilizationId == utilization.Id)
                        .Select(workItem => (long?)workItem.WorkDefinitionId)
                        .FirstOrDefault(),
                    UtilizationUserId = utilization.UserId
                })
                .ToList()
        });
}
