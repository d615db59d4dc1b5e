/*
 * Finds what depends on a role. It returns access-group to user-group name pairs linked to the
 * role, and the ids of users tied to it either by role membership or through user groups linked
 * via AccessGroupToUserGroup. Database reads go through DatabaseFactory.QueryAsync, with a
 * QueryInclude that declares the navigations each query needs.
 */
using Microsoft.EntityFrameworkCore;
using GalmeRo.BusinessLogic.Abstractions.Services;

namespace GalmeRo.BusinessLogic.Services
{
    public class RolesService : IRolesService
    {
        protected readonly Common.Infrastructure.IMasterDatabaseFactory DatabaseFactory;
        private readonly IUserReadService _userReadService;
        private readonly IRoleReadService _roleReadService;

        public RolesService(
            Common.Infrastructure.IMasterDatabaseFactory databaseFactory,
            IUserReadService userReadService,
            IRoleReadService roleReadService)
        {
            DatabaseFactory = databaseFactory;
            _userReadService = userReadService;
            _roleReadService = roleReadService;
        }

        public async Task<Dictionary<string, string>> GetDependentAccessGroupUserGroupRelationsAsync(string roleId)
        {
            // AccessGroup and UserGroup are included because the dictionary key and value
            // selectors read their names. ToDictionaryAsync throws if two linked rows share an
            // access group name.
            var result = await DatabaseFactory.QueryAsync(
                async query => await query
                    .Where(w => w.RoleId.ToString() == roleId)
                    .ToDictionaryAsync(k => k.AccessGroup.Name, v => v.UserGroup.Name),
                Common.Infrastructure.QueryInclude<Common.Models.Entities.AccessGroupToUserGroup>.Define(x =>
                    x.Include(i => i.AccessGroup).Include(i => i.UserGroup)));
            return result;
        }

        public async Task<List<Guid>> GetDependentUserIdsAsync(string roleId)
        {
            var dependentUserIds = new List<Guid>();
            // The role is loaded so that its name can be passed on, because GetUsersInRoleAsync
            // looks users up by role name.
            var role = await _roleReadService.FindByIdAsync(roleId);
            // User ids are strings parsed as Guids; an id that is not in Guid form makes
            // Guid.Parse throw.
            var dependentUserIdsFromRoles = (await _userReadService.GetUsersInRoleAsync(role.Name))
                .Select(s => Guid.Parse(s.Id)).ToList();

            dependentUserIds.AddRange(dependentUserIdsFromRoles);

            // Rows are loaded and then flattened in memory. ThenInclude brings in UserGroupUsers,
            // and a null collection contributes an empty set.
            var dependentUserIdsFromUserSettings = await this.DatabaseFactory
                .QueryAsync(
                    async query => (await query.Where(w => w.RoleId.ToString() == roleId).ToListAsync())
                        .SelectMany(s => s.UserGroup.UserGroupUsers == null
                            ? Array.Empty<Guid>()
                            : s.UserGroup.UserGroupUsers.Select(u => u.UserId)).ToList(),
                    Common.Infrastructure.QueryInclude<Common.Models.Entities.AccessGroupToUserGroup>.Define(x =>
                        x.Include(i => i.UserGroup).ThenInclude(t => t.UserGroupUsers)));

            dependentUserIds.AddRange(dependentUserIdsFromUserSettings);
            // Ids are not de-duplicated. A user who holds the role and is also in a linked user
            // group appears twice.
            return dependentUserIds;
        }
    }
}
