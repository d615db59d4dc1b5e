/*
 * Creates a fresh MasterDbContextBase from the injected factory on each call, sync or async. Each
 * context gets the caller's user and has permission checking switched on.
 */
using Microsoft.EntityFrameworkCore;
using GalmeRo.Common.Identity;
using GalmeRo.Infrastructure.Data;

namespace GalmeRo.Infrastructure.EntityFramework;

public sealed class DbContextProvider<TContext> : IDbContextProvider 
    where TContext : MasterDbContextBase
{
    private readonly IDbContextFactory<TContext> _dbContextFactory;
    
    public DbContextProvider(IDbContextFactory<TContext> dbContextFactory)
    {
        _dbContextFactory = dbContextFactory;
    }
    
    public MasterDbContextBase GetContext(IMasterUser? customUser = null)
    {
        var context = _dbContextFactory.CreateDbContext();
        context.User = customUser;
        // Reset on every hand-out so the permission-check interceptor stays active whatever state
        // the factory left; a null customUser is stored as given.
        context.SkipPermissionCheckInterceptor = false;
        return context;
    }

    public async Task<MasterDbContextBase> GetContextAsync(IMasterUser? customUser = null)
    {
        var context = await _dbContextFactory.CreateDbContextAsync();
        context.User = customUser;
        context.SkipPermissionCheckInterceptor = false;
        return context;
    }
}
