/*
 * Registers the master EF Core interceptors on an options builder and returns the same builder for
 * chaining. The flag chooses between two fixed lists.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.FeatureManagement;
using GalmeRo.Infrastructure.EntityFramework.Interceptors;

namespace GalmeRo.Infrastructure.EntityFramework;

public static class MasterDbContextOptionsBuilderExtensions
{
    public static DbContextOptionsBuilder ConfigureMasterInterceptors(this DbContextOptionsBuilder options, IFeatureManager featureManager, bool includeDetailedAuditInterceptor)
    {
        if (includeDetailedAuditInterceptor)
        {
            // Same interceptors in the same relative order as the else branch, with
            // DetailedAuditInterceptor inserted right after the permission check.
            options.AddInterceptors(new PermissionCheckInterceptor(featureManager),
                new DetailedAuditInterceptor(),
                new SoftDeleteInterceptor(),
                new AuditableEntityInterceptor(),
                new ConcurrencyInterceptor());
        }
        else
        {
            options.AddInterceptors(new PermissionCheckInterceptor(featureManager),
                new SoftDeleteInterceptor(),
                new AuditableEntityInterceptor(),
                new ConcurrencyInterceptor());
        }

        return options;
    }
}
