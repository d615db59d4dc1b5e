/*
 * Finds a background process by Id after passing the query through GetFullEntityGraph. Include has
 * no default, so unless a caller sets it the entity comes back without related data, or as null
 * when no row has that Id.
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

public class BackgroundProcessEntitySelector : IEntitySelector<BackgroundProcess>
{
    public Func<IQueryable<BackgroundProcess>, IIncludableQueryable<BackgroundProcess, object>> Include { get; set; }

    public IQueryable<BackgroundProcess> GetFullEntityGraph(IQueryable<BackgroundProcess> query)
    {
        return Include == null ? query : Include(query);
    }

    /// <summary>
    /// The query runs only here, at FirstOrDefaultAsync. Passing cancellationToken lets a caller
    /// stop the database round trip.
    /// </summary>
    public async Task<BackgroundProcess?> GetById(long id, IQueryable<BackgroundProcess> query, CancellationToken cancellationToken = default)
    {
        return await GetFullEntityGraph(query).FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }
}
