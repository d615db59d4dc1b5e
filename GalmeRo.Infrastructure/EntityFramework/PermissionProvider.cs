/*
 * Reads the read, create, update and delete permissions declared through a PermissionAttribute on
 * an entity type. Each public accessor funnels into one lookup keyed by a private operation enum,
 * and an entity without the attribute yields null.
 */
using GalmeRo.Common.Enums;
using GalmeRo.Common.Models.Attributes;

namespace GalmeRo.Infrastructure.EntityFramework;

public static class PermissionProvider
{
    public static PermissionEnum? GetReadPermission<TEntity>()
    {
        return GetPermission<TEntity>(PermissionTypes.Read);
    }
    public static PermissionEnum? GetCreatePermission<TEntity>()
    {
        return GetPermission<TEntity>(PermissionTypes.Create);
    }
    public static PermissionEnum? GetUpdatePermission<TEntity>()
    {
        return GetPermission<TEntity>(PermissionTypes.Update);
    }
    public static PermissionEnum? GetDeletePermission<TEntity>()
    {
        return GetPermission<TEntity>(PermissionTypes.Delete);
    }
    
    private static PermissionEnum? GetPermission<TEntity>(PermissionTypes permissionType)
    {
        // Passing false skips inherited attributes, so an entity whose only PermissionAttribute
        // sits on a base class gets null; the first matching attribute found decides.
        foreach (var customAttribute in typeof(TEntity).GetCustomAttributes(false))
        {
            if (customAttribute is PermissionAttribute permissionAttribute)
            {
                return permissionType switch
                {
                    PermissionTypes.Read => permissionAttribute.Read,
                    PermissionTypes.Create => permissionAttribute.Create,
                    PermissionTypes.Update => permissionAttribute.Update,
                    PermissionTypes.Delete => permissionAttribute.Delete,
                    _ => throw new NotImplementedException()
                };
            }
        }
        // Null lets callers tell "no attribute" apart from any real permission value.
        return default;
    }

    /// <summary>
    /// The public accessors never pass Undefined, so they never reach the throwing default arm.
    /// </summary>
    private enum PermissionTypes
    {
        Undefined, Read, Create, Update, Delete
    }
}
