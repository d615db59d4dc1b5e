/*
 * Fills audit fields on tracked entities just before EF Core saves them. One routine serves both
 * the sync and async save hooks. It walks every change-tracker entry and stamps
 * CreatedOn/CreatedBy on Added entities and ModifiedOn/ModifiedBy on Modified entities
 * implementing IAuditableEntity, using UTC now and the context's User id. It then passes the
 * interception result through unchanged.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using GalmeRo.Common.Models.Interfaces;
using GalmeRo.Infrastructure.Data;

namespace GalmeRo.Infrastructure.EntityFramework.Interceptors;

public sealed class AuditableEntityInterceptor : SaveChangesInterceptor
{
    private static InterceptionResult<int> ChangeModelState(
        DbContextEventData eventData, InterceptionResult<int> result)
    {
        // Other contexts are skipped because the user id comes from MasterDbContextBase.
        if (eventData.Context is not MasterDbContextBase ctx)
        {
            return result;
        }

        foreach (var entry in eventData.Context.ChangeTracker.Entries())
        {
            if (entry?.State == EntityState.Modified)
            {
                if (entry.Entity is IAuditableEntity auditable)
                {
                    auditable.ModifiedOn = DateTime.UtcNow;
                    // A null User sets ModifiedBy to null instead of throwing.
                    auditable.ModifiedBy = ctx.User?.Id;
                }
            }

            if (entry?.State == EntityState.Added)
            {
                if (entry.Entity is IAuditableEntity auditable)
                {
                    auditable.CreatedOn = DateTime.UtcNow;
                    auditable.CreatedBy = ctx.User?.Id;
                }
            }
        }

        return result;
    }

    public override InterceptionResult<int> SavingChanges(DbContextEventData eventData, InterceptionResult<int> result)
        => ChangeModelState(eventData, result);

    public override ValueTask<InterceptionResult<int>> SavingChangesAsync(
        DbContextEventData eventData, InterceptionResult<int> result,
        CancellationToken cancellationToken = default)
    {
        // The routine only changes entities, so its return value can be dropped; the base call
        // then continues the save.
        ChangeModelState(eventData, result);
        return base.SavingChangesAsync(eventData, result, cancellationToken);
    }
}
