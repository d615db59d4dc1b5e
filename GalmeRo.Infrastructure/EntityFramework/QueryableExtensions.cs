/*
 * Query helpers used with EF Core. SingleOrThrowAsync turns a zero-match single lookup into
 * ItemNotFoundException. ToSecureQuery narrows a query to what a user may read: either by a
 * caller-supplied predicate, or, for non-admins on restricted entities, by an access-group filter
 * derived from the entity's read permission and a feature flag. For private entities it then keeps
 * only public rows or rows the user created. All filters are composed onto the IQueryable, so they
 * are applied when it is enumerated.
 */
using GalmeRo.Common.Identity;
using GalmeRo.Common.Infrastructure.Exceptions;
using GalmeRo.Common.Models.Interfaces;
using Microsoft.EntityFrameworkCore;
using System.Linq.Dynamic.Core;
using System.Linq.Expressions;
using Microsoft.FeatureManagement;
using System.Linq;

namespace GalmeRo.Infrastructure.EntityFramework;

public static class QueryableExtensions
{
    public static async Task<T> SingleOrThrowAsync<T>(this IQueryable<T> sequence, Expression<Func<T, bool>> predicate, CancellationToken cancellationToken = default)
        where T : class
    {
        // More than one match still throws from SingleOrDefaultAsync; only the empty case becomes
        // ItemNotFoundException.
        var result = await sequence.SingleOrDefaultAsync(predicate, cancellationToken);
        if (result is not null)
        {
            return result;
        }
        throw new ItemNotFoundException(typeof(T));
    }

    public static IQueryable<TEntity> ToSecureQuery<TEntity>(this IQueryable<TEntity> query,
        IMasterUser user,
        IFeatureManager featureManager,
        Expression<Func<TEntity, bool>>? accessSpecification = null)
        where TEntity : class
    {
        var targetEntityType = typeof(TEntity);
        
        // Apply specified access specification
        if (accessSpecification is not null)
        {
            query = query.Where(accessSpecification);
        }
        // Apply default access specification due to entity restrictions
        else if (!user.IsAdmin && typeof(IRestrictedEntity).IsAssignableFrom(targetEntityType))
        {
            var readPermission = PermissionProvider.GetReadPermission<TEntity>();

            var accessGroupIds = new List<long?>();
            if(readPermission.HasValue)
            {
                // The flag and group lookups are async but this method is synchronous, so they run
                // on the thread pool and are blocked on.
                var userGroupToAccessGroupRolePermissionsEnabled =
                    Task.Run(() => featureManager.IsEnabledAsync("UserGroupToAccessGroupPermissions")).GetAwaiter().GetResult();
                   
                // With the flag on, groups are filtered by the entity's read permission; otherwise
                // all of the user's groups are used.
                accessGroupIds = Task.Run(() => userGroupToAccessGroupRolePermissionsEnabled
                        ? user.GetAccessGroupIdsAsync(readPermission.Value)
                        : user.GetAccessGroupIdsAsync())
                    .GetAwaiter().GetResult()
                    .Cast<long?>().ToList();
            }
            // Example: groups [3, 7] give "AccessGroupId == null || (AccessGroupId in @0)" with @0
            // bound to that list, so ungrouped rows and groups 3 and 7 pass; an empty list leaves
            // only ungrouped rows, which includes entities with no read permission.
            var accessGroupsCondition = accessGroupIds.Count > 0 ? "AccessGroupId == null || (AccessGroupId in @0)" : "AccessGroupId == null";
            var accessGroupPredicate = DynamicExpressionParser
                .ParseLambda(targetEntityType, null, accessGroupsCondition, new object[] { accessGroupIds });
            query = query.Where(accessGroupPredicate);
            
            if (typeof(IPrivateEntity).IsAssignableFrom(targetEntityType))
            {
                // User could see only public entities and created by him private entities
                var param = Expression.Parameter(targetEntityType, "p");
                    
                // Builds p => !((IPrivateEntity)p).IsPrivate || ((IPrivateEntity)p).CreatedBy ==
                // user.Id, reading CreatedBy through IAuditableEntity's getter and capturing the
                // user as a constant.
                query = query.Where(Expression.Lambda<Func<TEntity, bool>>(Expression.OrElse(
                        Expression.Not(Expression.Property(Expression.Convert(param, typeof(IPrivateEntity)),
                            typeof(IPrivateEntity).GetMethod("get_IsPrivate")!)),
                        Expression.Equal(
                            Expression.Property(Expression.Convert(param, typeof(IPrivateEntity)),
                                typeof(IAuditableEntity).GetMethod("get_CreatedBy")!),
                            Expression.Property(Expression.Constant(user), typeof(IMasterUser).GetMethod("get_Id", Type.EmptyTypes)!))),
                    param));
            }
        }
        
        return query;
    }
}
