/*
 * Loads one credential record by Id, with an optional Include step. Include starts as null, so no
 * related data is loaded by default, and unlike the other lookups GetById insists that the key is
 * unique.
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

internal sealed class CredentialInfoEntitySelector : IEntitySelector<CredentialInfo>
{
    public Func<IQueryable<CredentialInfo>, IIncludableQueryable<CredentialInfo, object>> Include { get; set; }

    public IQueryable<CredentialInfo>
        GetFullEntityGraph(IQueryable<CredentialInfo> query)
    {
        return Include == null ? query : Include(query);
    }

    /// <summary>
    /// SingleOrDefaultAsync throws InvalidOperationException if more than one row has this Id,
    /// where FirstOrDefaultAsync would quietly take one of them. It returns null when there is
    /// none.
    /// </summary>
    public async Task<CredentialInfo?> GetById(long id, IQueryable<CredentialInfo> query, CancellationToken cancellationToken = default)
    {
        return await GetFullEntityGraph(query).SingleOrDefaultAsync(q => q.Id == id, cancellationToken);
    }
}
