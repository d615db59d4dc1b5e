/*
 * Finds a dashboard setting by Id after an optional Include step. Include is null at start, so by
 * default the setting comes back without related entities, and as null when no row matches.
 */
#region Usings

using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;

using GalmeRo.Common.Models.Entities;

#endregion

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

public class DashboardSettingEntitySelector : IEntitySelector<DashboardSetting>
{
    public Func<IQueryable<DashboardSetting>, IIncludableQueryable<DashboardSetting, object>> Include { get; set; }

    public IQueryable<DashboardSetting> GetFullEntityGraph(IQueryable<DashboardSetting> query)
    {
        return Include == null ? query : Include(query);
    }

    /// <summary>
    /// Filtering after GetFullEntityGraph keeps any assigned Include in the same database query.
    /// </summary>
    public async Task<DashboardSetting?> GetById(long id, IQueryable<DashboardSetting> query, CancellationToken cancellationToken = default)
    {
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }
}
