/*
 * Keeps dependency versions whose License navigation has the given Id; the expression reads
 * License.Id directly, with no null check on License.
 */
using System.Linq.Expressions;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.BusinessLogic.Specifications.Dependencies;

public sealed class DependencyVersionsListLicenseFilterSpecification : FilterSpecification<DependencyVersion>
{
    private readonly int _licenseId;

    public DependencyVersionsListLicenseFilterSpecification(int licenseId)
    {
        _licenseId = licenseId;
    }

    public override Expression<Func<DependencyVersion, bool>> ToExpression()
    {
        return item => item.License.Id == _licenseId;
    }
}
