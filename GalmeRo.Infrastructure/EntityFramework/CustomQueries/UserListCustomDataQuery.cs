/*
 * Builds the user list as one IQueryable over MasterAppUser. Every extra column is a correlated
 * subquery keyed by the user's string Id: employee card, sign-in audit rows, password history,
 * user roles joined to role names, and user-group memberships.
 */
using Microsoft.FeatureManagement;
using GalmeRo.Common.Models.CustomQueryModels;
using Microsoft.AspNetCore.Identity;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.UserAuth;
using GalmeRo.Infrastructure.UserAuth;

namespace GalmeRo.Infrastructure.EntityFramework.CustomQueries;

internal class UserListCustomDataQuery : CustomDataQueryBase<UserListCustomQueryResultItem>
{
    public UserListCustomDataQuery(IFeatureManager featureManager)
        : base(featureManager)
    {
    }

    /// <summary>
    /// Lists the user accounts with their employee name, last successful sign-in (from the audit
    /// log), last password change (from the password history), roles and user groups.
    /// </summary>
    protected override IQueryable<UserListCustomQueryResultItem> QueryInternal()
    {
        // Audit rows are matched on a Section column that holds this enum member's name as text,
        // so renaming UserAuthenticationSuccess changes which rows count as sign-ins.
        var signInSection = nameof(Sections.UserAuthenticationSuccess);
        // Only composed here. The filter runs inside the two per-user subqueries below, which add
        // the match of ChangedObject against the user's Id.
        var signIns = _dbContext.Set<AuditLog>()
            .Where(audit => audit.Action == LoggableAction.Login && audit.Section == signInSection);

        // Guid.Parse requires each user Id to be a GUID string. IsActive copies LockoutEnabled.
        // The DateTime? casts let Max return null, rather than fail on an empty set, for a user
        // with no sign-in or no password history. The IP address comes from the sign-in row with
        // the latest ActionTime. Group membership compares the Guid UserId, as text, with the
        // string Id.
        return _dbContext.Set<MasterAppUser>()
            .Select(user => new UserListCustomQueryResultItem
            {
                Id = Guid.Parse(user.Id),
                UserName = user.UserName,
                UserFullName = _dbContext.Set<EmployeeCard>()
                    .Where(card => card.IdentityUserId == user.Id)
                    .Select(card => card.EmployeeFullName)
                    .FirstOrDefault(),
                Email = user.Email,
                IsActive = user.LockoutEnabled,
                LastLoginIpAddress = signIns
                    .Where(audit => audit.ChangedObject == user.Id)
                    .OrderByDescending(audit => audit.ActionTime)
                    .Select(audit => audit.UserIpAddress)
                    .FirstOrDefault(),
                LastLoginTime = signIns
                    .Where(audit => audit.ChangedObject == user.Id)
                    .Max(audit => (DateTime?)audit.ActionTime),
                LastPasswordChangeTime = _dbContext.Set<PasswordHistory>()
                    .Where(history => history.UserId == user.Id)
                    .Max(history => (DateTime?)history.Date),
                UserRoleNames = _dbContext.Set<IdentityUserRole<string>>()
                    .Where(userRole => userRole.UserId == user.Id)
                    .Join(_dbContext.Set<MasterAppRole>(), userRole => userRole.RoleId, role => role.Id, (userRole, role) => role.Name)
                    .ToList(),
                UserGroupNames = _dbContext.Set<UserGroupUser>()
                    .Where(groupUser => groupUser.UserId.ToString() == user.Id)
                    .Select(groupUser => groupUser.UserGroup.Name)
                    .ToList()
            });
    }
}
