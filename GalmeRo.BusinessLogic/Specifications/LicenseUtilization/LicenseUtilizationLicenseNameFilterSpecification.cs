/*
 * Matches license utilization rows whose linked robot license has the given id. The id is captured
 * when the specification is built and compared inside the expression that ToExpression returns.
 */
using GalmeRo.Common.Models.CustomQueryModels;
using System.Linq.Expressions;

namespace GalmeRo.BusinessLogic.Specifications.LicenseUtilization;

public sealed class LicenseUtilizationLicenseNameFilterSpecification(int robotLicenseId) : 
    FilterSpecification<LicenseUtilizationCustomQueryResultItem>
{
    private readonly int _robotLicenseId = robotLicenseId;

    public override Expression<Func<LicenseUtilizationCustomQueryResultItem, bool>> ToExpression()
    {
        return license => license.RobotLicense.Id == _robotLicenseId;
    }
}
