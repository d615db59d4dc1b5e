/*
 * Fetches IdpFile rows by Id, passing the caller's query through an Include hook that is null by
 * default, so nothing extra is eager-loaded unless a hook is assigned.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using GalmeRo.IDP.Core.Models.Entities;

namespace GalmeRo.Infrastructure.EntityFramework.Selectors;

public class IdpFileEntitySelector
    : IEntitySelector<IdpFile>
{
    public Func<IQueryable<IdpFile>, IIncludableQueryable<IdpFile, object>>? Include { get; set; } = null;

    public IQueryable<IdpFile> GetFullEntityGraph(IQueryable<IdpFile> query)
    {
        if (Include is null)
        {
            return query;
        }

        return Include(query);
    }

    public async Task<IdpFile?> GetById(long id, IQueryable<IdpFile> query, CancellationToken cancellationToken = default)
    {
        // FirstOrDefaultAsync yields null when no row has the given id.
        return await GetFullEntityGraph(query)
            .FirstOrDefaultAsync(q => q.Id == id, cancellationToken);
    }    
}
