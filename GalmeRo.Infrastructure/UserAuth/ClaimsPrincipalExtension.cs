/*
 * Answers role and permission questions about a signed-in ClaimsPrincipal. Role checks read the
 * principal's claims directly. HasPermissionAsync and CanModify fall back to IRoleReadService to
 * load each role's RolePermission claims. CanModify resolves its services from the request and
 * finds the user by id or name through IUserReadService. It blocks on each async lookup, so it
 * returns a plain bool.
 */
using System.Security.Claims;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common;
using GalmeRo.Common.UserAuth;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;


namespace GalmeRo.Infrastructure.UserAuth;

public static class ClaimsPrincipalExtension
{
    public static bool IsAdmin(this ClaimsPrincipal user)
    {
        // Any exception, such as one from a null principal, is treated as not being an admin.
        try
        {
            return user.IsInRole("Admin");
        }
        catch
        {
            return false;
        }
    }

    public static bool IsAgent(this ClaimsPrincipal user)
    {
        // An agent needs three things: an IsAgent claim equal to bool.TrueString, a target claim
        // of "hub", and an identity name that parses as a long; "1042" passes, "agent7" fails.
        var target = user?.Claims.FirstOrDefault(f => f.Type == "target");
        var isHub = user?.HasClaim("IsAgent", bool.TrueString) == true &&
                    target is { Value: "hub" };

        return isHub && long.TryParse(user!.Identity?.Name, out _);
    }

    public static bool IsDeveloper(this ClaimsPrincipal user)
    {
        try
        {
            return user.IsInRole("Developer");
        }
        catch
        {
            return false;
        }
    }

    public static async Task<bool> HasPermissionAsync(this ClaimsPrincipal user, IRoleReadService roleReadService,
        string permission)
    {
        // Admins and principals that carry the permission directly skip the role lookups entirely.
        if (IsAdmin(user) || user.HasClaim("RolePermission", permission))
            return true;

        var userRoles = user.FindAll(ClaimTypes.Role).Select(role => role.Value).ToList();

        foreach (var userRole in userRoles)
        {
            var role = await roleReadService.FindByNameAsync(userRole);
            // Role claims that name no stored role are skipped rather than failing the check.
            if (role is null) continue;

            var roleClaims = await roleReadService.GetClaimsAsync(role.Id);

            if (roleClaims.Any(c => c.Type == "RolePermission" && c.Value == permission))
                return true;
        }

        return false;
    }

    public static bool CanModify(this ClaimsPrincipal user, HttpContext context, string objectName)
    {
        IUserReadService userReadService = context.RequestServices.GetRequiredService<IUserReadService>();
        IRoleReadService roleReadService = context.RequestServices.GetRequiredService<IRoleReadService>();

        if (context.User.Identity?.Name == null) return false;
        MasterAppUser appUser = null;
        string userIdString = string.Empty;
        try
        {
            userIdString = context.User.FindFirst(ClaimTypes.NameIdentifier)?.Value;
        }
        catch
        {
            //ignore
        }

        // The user is looked up by the NameIdentifier claim first, and by the Name claim only if
        // that finds nobody.
        if (!string.IsNullOrEmpty(userIdString))
        {
            appUser = userReadService.FindByIdAsync(userIdString).ConfigureAwait(false).GetAwaiter().GetResult();
        }

        if (appUser == null)
        {
            string username = string.Empty;
            try
            {
                username = context.User.FindFirst(ClaimTypes.Name).Value;
            }
            catch
            {
                //ignore
            }

            if (!string.IsNullOrEmpty(username))
            {
                appUser = userReadService.FindByNameAsync(username).ConfigureAwait(false).GetAwaiter().GetResult();
            }
        }

        if (appUser == null) return false;
        var roleStrings = userReadService.GetRolesAsync(appUser.Id).ConfigureAwait(false).GetAwaiter().GetResult();

        // Loads every role and keeps those whose name is in the user's role list, so role names
        // with no stored role drop out; an Admin role grants access to any object.
        var userRoles = roleReadService.GetAllAsync().ConfigureAwait(false).GetAwaiter().GetResult()
            .Where(r => roleStrings.Contains(r.Name)).ToList();
        if (userRoles.Any(r => r.Name == "Admin")) return true;

        var perms = new List<Claim>();
        foreach (var role in userRoles)
        {
            var roleClaims = roleReadService.GetClaimsAsync(role.Id).ConfigureAwait(false).GetAwaiter().GetResult();
            perms.AddRange(roleClaims);
        }

        perms = perms.Distinct().ToList();
        // The object name must match in full, ignoring case, so "Order" does not match
        // "OrderLineCreate". The action suffix must match case exactly.
        var access = perms.Where(w =>
            w.Type == "RolePermission" &&
            w.Value.StartsWith(objectName, StringComparison.OrdinalIgnoreCase) &&
            w.Value.Length == objectName.Length + "Create".Length &&
            (w.Value.EndsWith("Create", StringComparison.Ordinal) ||
             w.Value.EndsWith("Update", StringComparison.Ordinal) ||
             w.Value.EndsWith("Delete", StringComparison.Ordinal)));

        if (access != null && access.Any())
            return true;
        return false;
    }
}
