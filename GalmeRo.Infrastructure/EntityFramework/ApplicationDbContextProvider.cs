/*
 * Hands out ApplicationDbContextBase instances by asking the injected EF Core context factory for
 * a new TContext on each call, sync or async. Nothing is cached, so each returned context belongs
 * to its caller to dispose.
 */
using Microsoft.EntityFrameworkCore;
using GalmeRo.Infrastructure.Data;
using System.Threading.Tasks;

namespace GalmeRo.Infrastructure.EntityFramework;

public class ApplicationDbContextProvider<TContext> : IApplicationDbContextProvider
    where TContext : ApplicationDbContextBase
{
    private readonly IDbContextFactory<TContext> _dbContextFactory;
    public ApplicationDbContextProvider(IDbContextFactory<TContext> dbContextFactory)
    {
        _dbContextFactory = dbContextFactory;
    }

    public ApplicationDbContextBase GetContext()
    {
        return _dbContextFactory.CreateDbContext();
    }

    public async Task<ApplicationDbContextBase> GetContextAsync()
    {
        return await _dbContextFactory.CreateDbContextAsync();
    }
}
