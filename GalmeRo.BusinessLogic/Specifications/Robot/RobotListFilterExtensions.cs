/*
 * Turns a RobotListFilter into one filter expression over robot licence query rows.
 * ToSpecifications starts from an empty specification and chains one condition onto it with And
 * for each criterion that is present: the name search, then the licence status, licence type, free
 * or locked, and access group fast filters. ToExpression only converts that finished chain. Each
 * condition class keeps its value in a readonly field set by its constructor and builds its lambda
 * on demand, for EF Core to translate into the query.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Enums;
using EVVIVIO.Utilities.QLicenseCore;
using LicenseTypes = EVVIVIO.Utilities.QLicenseCore.LicenseTypes;

namespace GalmeRo.BusinessLogic.Specifications.Robot;

/// <summary>
/// Builds the search term and quick-filter specification for the robot licence list.
/// </summary>
public static class RobotListFilterExtensions
{
    /// <summary>
    /// Builds the chain with ToSpecifications and returns its combined expression; nothing is
    /// cached, so each call builds a new expression tree.
    /// </summary>
    public static Expression<Func<RobotLicenseCustomQueryResultItem, bool>> ToExpression(this RobotListFilter filter)
    {
        return filter.ToSpecifications().ToExpression();
    }

    public static FilterSpecification<RobotLicenseCustomQueryResultItem> ToSpecifications(this RobotListFilter filter)
    {
        // Seed of the chain: every branch below reassigns specification to the result of And, so
        // conditions accumulate in the order of these checks.
        FilterSpecification<RobotLicenseCustomQueryResultItem> specification = new EmptyFilterSpecification<RobotLicenseCustomQueryResultItem>();

        // Null and empty terms add nothing, but a term of one space is not empty and still adds a
        // LIKE with the pattern "% %".
        if (!string.IsNullOrEmpty(filter.SearchTerm))
        {
            specification = specification.And(new RobotListSearchTermFilterSpecification(filter.SearchTerm));
        }

        // A fast filter adds its condition only when TryGetValue finds its element; an absent
        // element leaves that column unfiltered.
        if (filter.FastFilters.TryGetValue(FilterElements.LicenseStatus, out LicenseStatus licenseStatus))
        {
            specification = specification.And(new RobotListLicenseStatusFilterSpecification(licenseStatus));
        }

        if (filter.FastFilters.TryGetValue(FilterElements.LicenseTypes, out LicenseTypes licenseType))
        {
            specification = specification.And(new RobotListLicenseTypeFilterSpecification(licenseType));
        }

        // The IsFree list offers 0 for Free and 1 for Locked (FiltersService.ListIsFreeAsync).
        if (filter.FastFilters.TryGetValue(FilterElements.IsFree, out int isFreeValue))
        {
            // Only 0 maps to free: 0 gives true, while 1, or any other number such as 2, gives
            // false.
            specification = specification.And(new RobotListIsFreeFilterSpecification(isFreeValue == 0));
        }

        if (filter.FastFilters.TryGetValue(FilterElements.AccessGroup, out long accessGroupId))
        {
            specification = specification.And(new RobotListAccessGroupFilterSpecification(accessGroupId));
        }

        return specification;
    }
}

/// <summary>
/// Matches licences whose name contains the search term.
/// </summary>
public sealed class RobotListSearchTermFilterSpecification : FilterSpecification<RobotLicenseCustomQueryResultItem>
{
    private readonly string _searchTerm;

    public RobotListSearchTermFilterSpecification(string searchTerm)
    {
        _searchTerm = searchTerm;
    }

    public override Expression<Func<RobotLicenseCustomQueryResultItem, bool>> ToExpression()
    {
        // For the term "bot" the pattern is "%bot%", which matches names with bot anywhere in
        // them; a % or _ typed in the term also acts as a LIKE wildcard.
        var searchPattern = $"%{_searchTerm}%";
        // EF.Functions.Like is translated by EF Core to SQL LIKE, so case sensitivity follows the
        // database collation.
        return robotItem => EF.Functions.Like(robotItem.Name, searchPattern);
    }
}

/// <summary>
/// Exact match on licence status; the field is read through the closure, so EF Core sends it as a
/// query parameter.
/// </summary>
public sealed class RobotListLicenseStatusFilterSpecification : FilterSpecification<RobotLicenseCustomQueryResultItem>
{
    private readonly LicenseStatus _licenseStatus;

    public RobotListLicenseStatusFilterSpecification(LicenseStatus licenseStatus)
    {
        _licenseStatus = licenseStatus;
    }

    public override Expression<Func<RobotLicenseCustomQueryResultItem, bool>> ToExpression()
    {
        return robotItem => robotItem.LicenseStatus == _licenseStatus;
    }
}

/// <summary>
/// Exact match on licence type, the LicenseTypes alias being the QLicenseCore enum imported above.
/// </summary>
public sealed class RobotListLicenseTypeFilterSpecification : FilterSpecification<RobotLicenseCustomQueryResultItem>
{
    private readonly LicenseTypes _licenseType;

    public RobotListLicenseTypeFilterSpecification(LicenseTypes licenseType)
    {
        _licenseType = licenseType;
    }

    public override Expression<Func<RobotLicenseCustomQueryResultItem, bool>> ToExpression()
    {
        return robotItem => robotItem.LicenseType == _licenseType;
    }
}

public sealed class RobotListIsFreeFilterSpecification : FilterSpecification<RobotLicenseCustomQueryResultItem>
{
    private readonly bool _isFree;

    public RobotListIsFreeFilterSpecification(bool isFree)
    {
        _isFree = isFree;
    }

    public override Expression<Func<RobotLicenseCustomQueryResultItem, bool>> ToExpression()
    {
        return robotItem => robotItem.IsFree == _isFree;
    }
}

/// <summary>
/// Keeps only licences in the given access group; licences without a group never match.
/// </summary>
public sealed class RobotListAccessGroupFilterSpecification : FilterSpecification<RobotLicenseCustomQueryResultItem>
{
    private readonly long _accessGroupId;

    public RobotListAccessGroupFilterSpecification(long accessGroupId)
    {
        _accessGroupId = accessGroupId;
    }

    public override Expression<Func<RobotLicenseCustomQueryResultItem, bool>> ToExpression()
    {
        return robotItem => robotItem.AccessGroupId == _accessGroupId;
    }
}
