/*
 * Before EF Core saves, copies each modified IConcurrentEntity's current RowVersion into the
 * entry's original RowVersion value. Any concurrency check on that column then compares the
 * database row with the version the entity now carries, not the one that was loaded. Only
 * MasterDbContextBase contexts are touched. Sync and async saves share the routine, and the result
 * passes through unchanged.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Infrastructure.Data;

namespace GalmeRo.Infrastructure.EntityFramework.Interceptors;

public sealed class ConcurrencyInterceptor : SaveChangesInterceptor
{
    private static InterceptionResult<int> UpdateConcurrencyTokens(
        DbContextEventData eventData, InterceptionResult<int> result)
    {
        if (eventData.Context is not MasterDbContextBase)
        {
            return result;
        }

        foreach (var entry in eventData.Context.ChangeTracker.Entries())
        {
            if (entry?.State == EntityState.Modified)
            {
                if (entry.Entity is IConcurrentEntity concurrent)
                {
                    // The string must name a mapped property of the entity.
                    entry.OriginalValues["RowVersion"] = concurrent.RowVersion;
                }
            }
        }

        return result;
    }

    public override InterceptionResult<int> SavingChanges(DbContextEventData eventData, InterceptionResult<int> result)
        => UpdateConcurrencyTokens(eventData, result);

    public override ValueTask<InterceptionResult<int>> SavingChangesAsync(
        DbContextEventData eventData, InterceptionResult<int> result,
        CancellationToken cancellationToken = default)
    {
        UpdateConcurrencyTokens(eventData, result);
        return base.SavingChangesAsync(eventData, result, cancellationToken);
    }
}
