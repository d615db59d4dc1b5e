/*
 * Shapes queries for robot licenses so that each one comes back with its access group and that
 * group's user groups, and finds one license by Id. Both methods only build the IQueryable.
 * Nothing runs against the database until FirstOrDefaultAsync runs or the caller enumerates the
 * query.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.Common.Models.Entities;
using GalmeRo.EventHandling.Abstractions;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

internal sealed class RobotLicenseEntitySelector : IEntitySelector<RobotLicense>
{
    public IQueryable<RobotLicense> GetFullEntityGraph(IQueryable<RobotLicense> query)
    {
        if (Include is null)
        {
            return query;
        }

        var robotLicenses = Include(query);
        return robotLicenses;
    }

    public async Task<RobotLicense> GetById(long id, IQueryable<RobotLicense> query, CancellationToken cancellationToken = default)
    {
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(x => x.Id == id, cancellationToken);
    }

    /// <summary>
    /// ThenInclude starts from AccessGroup, so UserGroups is loaded on the access group, not on the
    /// license.
    /// </summary>
    public Func<IQueryable<RobotLicense>, IIncludableQueryable<RobotLicense, object>> Include { get; set; } =
        source => source.Include(x => x.AccessGroup).ThenInclude(x => x.UserGroups);
}
