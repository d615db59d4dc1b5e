/*
 * Before EF Core saves, checks that a non-admin user may add, update or delete each tracked entity
 * implementing IRestrictedEntity, and throws NotAuthorizedException to stop the save otherwise.
 * Both save overrides call ChangeModelState, which walks the change tracker and hands each
 * relevant entry to CheckPermissionOrThrow. That method takes the required permission from
 * PermissionProvider by entity type and action. It then checks the permission against the user's
 * access groups, blocking on the asynchronous calls it needs.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.FeatureManagement;
using GalmeRo.Common.Constants;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Exceptions;
using GalmeRo.Common.Identity;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Interfaces;
using GalmeRo.Infrastructure.Data;

namespace GalmeRo.Infrastructure.EntityFramework.Interceptors;

/// <summary>
/// Permission checking interceptor
/// </summary>
/// <param name="featureManager">Feature manager</param>
public sealed class PermissionCheckInterceptor(IFeatureManager featureManager) : SaveChangesInterceptor
{
    /// <summary>
    /// Changing the model state by permission check
    /// </summary>
    private static InterceptionResult<int> ChangeModelState(DbContextEventData eventData,
        InterceptionResult<int> result, IFeatureManager featureManager)
    {
        // Contexts that are not MasterDbContextBase pass unchecked, a MasterDbContextBase without
        // a user fails the save, and admins skip every check.
        if (eventData.Context is not MasterDbContextBase contextBase) return result;
        var currentUser = contextBase.User ?? throw new NotAuthorizedException("User is not defined");

        if (currentUser.IsAdmin) return result;

        // Each entry matches at most one of the three blocks below by its state; unchanged and
        // detached entries are not checked.
        foreach (var entry in eventData.Context.ChangeTracker.Entries())
        {
            var type = entry.Entity.GetType();
            if (entry != null
                && entry.State == EntityState.Added
                && entry.Entity is IRestrictedEntity restrictedEntity)
                CheckPermissionOrThrow(type, restrictedEntity, currentUser, EntityState.Added, eventData.Context,
                    featureManager);
            if (entry != null
                && entry.State == EntityState.Modified
                && entry.Entity is IRestrictedEntity restrictedEntityModified)
                CheckPermissionOrThrow(type,
                    restrictedEntityModified, currentUser, EntityState.Modified, eventData.Context, featureManager);
            if (entry != null
                && entry.State == EntityState.Deleted
                &&
                entry.Entity is IRestrictedEntity restrictedEntitydeleted)
                CheckPermissionOrThrow(type,
                    restrictedEntitydeleted, currentUser, EntityState.Deleted, eventData.Context, featureManager);
        }

        return result;
    }

    public override InterceptionResult<int> SavingChanges(DbContextEventData eventData,
        InterceptionResult<int> result)
    {
        return ChangeModelState(eventData, result, featureManager);
    }

    /// <summary>
    /// Changing the model state by permission check with async Save
    /// </summary>
    public override ValueTask<InterceptionResult<int>> SavingChangesAsync(DbContextEventData eventData,
        InterceptionResult<int> result, CancellationToken cancellationToken = new())
    {
        // The returned result is not used; this call only matters because it throws to abort the
        // save.
        ChangeModelState(eventData, result, featureManager);
        return base.SavingChangesAsync(eventData, result, cancellationToken);
    }

    /// <summary>
    /// Checks if user has permissions to access entity list or throws NotAuthorizedException
    /// </summary>
    private static void CheckPermissionOrThrow(Type efModelType, IRestrictedEntity entity, IMasterUser user,
        EntityState entityState, DbContext context, IFeatureManager featureManager)
    {
        // Users without an id, and contexts whose SkipPermissionCheckInterceptor flag is set, are
        // let through.
        if (user.IsAdmin || user.Id == null) return;
        if (((IMasterDataBase)context).SkipPermissionCheckInterceptor)
            return;

#pragma warning disable CS8509
        // Only the three states passed by ChangeModelState reach this switch, so the missing
        // default arm, whose warning is suppressed, is not hit from there.
        var (methodName, actionName) = entityState switch
        {
            EntityState.Added => (nameof(PermissionProvider.GetCreatePermission), "add"),
            EntityState.Deleted => (nameof(PermissionProvider.GetDeletePermission), "delete"),
            EntityState.Modified => (nameof(PermissionProvider.GetUpdatePermission), "update")
        };
#pragma warning restore CS8509

        // The static generic PermissionProvider method is invoked by reflection with the entity's
        // runtime type as its type argument. A null result means no permission is tied to that
        // type and action, and the entity passes without further checks.
        var method = typeof(PermissionProvider).GetMethod(methodName);
        var generic = method!.MakeGenericMethod(efModelType);
        var permissionToCheck = generic.Invoke(null, null);

        if (permissionToCheck != null)
        {
            // With the UserGroupToAccessGroupPermissions flag on, only the access groups granting
            // this permission are fetched; with it off, all of the user's access groups are
            // fetched.
            var userGroupToAccessGroupRolePermissionsEnabled = Task.Run(() =>
                            featureManager.IsEnabledAsync(nameof(FeatureFlags.UserGroupToAccessGroupPermissions)))
                        .GetAwaiter().GetResult();
                    var userAccessGroupIds = Task.Run(() =>
                            userGroupToAccessGroupRolePermissionsEnabled ?
                                user.GetAccessGroupIdsAsync((PermissionEnum)permissionToCheck) :
                                user.GetAccessGroupIdsAsync()).GetAwaiter()
                        .GetResult();
            
                    // The original property values are materialised as a separate object so the
                    // group before the change can be compared with the current one.
                    var originalValueObj =
                        (IRestrictedEntity)context.Entry(entity).OriginalValues.ToObject();
            
            // An entity already in a group requires membership in that group, and in the new group
            // if the entity is moved. With groups {1, 2}, moving from 1 to 2 passes and moving
            // from 1 to 3 throws.
            if (originalValueObj.AccessGroupId != null)
            {
                if (!userAccessGroupIds.Contains((long)originalValueObj.AccessGroupId))
                    throw new NotAuthorizedException(user.Id, efModelType.Name, actionName);
                if (entity.AccessGroupId != null && !userAccessGroupIds.Contains((long)entity.AccessGroupId))
                    throw new NotAuthorizedException(user.Id, efModelType.Name, actionName);
            }

            // An entity without a group requires the permission itself, plus membership in any
            // group the entity is being placed into.
            if (originalValueObj.AccessGroupId == null)
            {
                var allowed = Task.Run(() => user.HasPermissionAsync((PermissionEnum)permissionToCheck))
                    .GetAwaiter()
                    .GetResult();

                if (!allowed) throw new NotAuthorizedException(user.Id, efModelType.Name, actionName);
                if (entity.AccessGroupId != null && !userAccessGroupIds.Contains((long)entity.AccessGroupId))
                    throw new NotAuthorizedException(user.Id, efModelType.Name, actionName);
            }
        } 
    }
}
