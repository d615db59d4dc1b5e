/*
 * Turns pending deletions of ISoftDelete entities into updates just before EF Core saves: each
 * such entry is marked Modified, its IsDeleted flag set and DeletedAt stamped with UTC now. Both
 * save hooks run one static routine that returns the incoming result unchanged, so saving carries
 * on.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Diagnostics;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.Infrastructure.EntityFramework.Interceptors;

public sealed class SoftDeleteInterceptor : SaveChangesInterceptor
{
    private static InterceptionResult<int> ChangeModelState(DbContextEventData eventData, InterceptionResult<int> result)
    {
        if (eventData.Context is null)
        {
            return result;
        }

        foreach (var entryEntity in eventData.Context.ChangeTracker.Entries())
        {
            if (entryEntity is null)
            {
                continue;
            }

            if (entryEntity.State != EntityState.Deleted)
            {
                continue;
            }

            if (entryEntity.Entity is not ISoftDelete softDelete)
            {
                continue;
            }

            // Marking the entry Modified makes SaveChanges write an UPDATE instead of a DELETE, so
            // the row stays in the table carrying the deleted flag.
            entryEntity.State = EntityState.Modified;
            softDelete.IsDeleted = true;
            softDelete.DeletedAt = DateTime.UtcNow;
        }

        return result;
    }

    public override InterceptionResult<int> SavingChanges(DbContextEventData eventData, InterceptionResult<int> result)
        => ChangeModelState(eventData, result);

    public override ValueTask<InterceptionResult<int>> SavingChangesAsync(DbContextEventData eventData, 
        InterceptionResult<int> result, CancellationToken cancellationToken = default)
    {
        // ChangeModelState returns the same result it was given, so ignoring its return and
        // passing result to the base loses nothing.
        ChangeModelState(eventData, result);

        return base.SavingChangesAsync(eventData, result, cancellationToken);
    }
}
