/*
 * Builds the admin user list in memory and serves it page by page. Users with employee data come
 * from a custom query; each gets roles from a map the caller supplies, an Active Directory flag
 * read from its claims, and a status taken from its lockout fields. Group memberships are then
 * joined in. ListAsync narrows the list with a dynamic LINQ string, then with single-value custom
 * filters, then with the filter's structured expression, and finally sorts, counts and pages it.
 * All filtering runs over objects already loaded, not in the database.
 */
using System.Linq.Dynamic.Core;
using Microsoft.EntityFrameworkCore;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Exceptions;
using GalmeRo.BusinessLogic.Specifications;
using GalmeRo.Common.Filters;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Infrastructure.CustomQueries;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Services.Abstractions;
using GalmeRo.Common.UserAuth;
using GalmeRo.Common.ViewModels;
using GalmeRo.Common.ViewModels.Lists;
using System.Security.Claims;

namespace GalmeRo.BusinessLogic.Services;

public sealed class AdminService : IAdminService
{
    private readonly IMasterDatabaseFactory _db;
    private readonly IRoleReadService _roleReadService;
    private readonly IClaimService _claimService;

    public AdminService(
        IMasterDatabaseFactory db,
        IRoleReadService roleReadService,
        IUserReadService userReadService,
        IClaimService claimService)
    {
        _db = db;
        _roleReadService = roleReadService;
        _claimService = claimService;
    }

    /// <summary>
    /// rolesOfUsers needs an entry for every user id the custom query returns, because GetRoles
    /// reads it with the dictionary indexer. The returned count covers every match before skip and
    /// take are applied.
    /// </summary>
    public async Task<ListItemsResult<AdminListItem>> ListAsync(
        AdminListFilter filter,
        List<MasterAppUser> items,
        Dictionary<string, IList<string>> rolesOfUsers,
        ListSortingModel[]? sorters,
        int skip,
        int take)
    {
        // UserGroup is included so that GetGroups can read each group's name.
        var userGroups = await _db.QueryAsync<UserGroupUser>(
            async query => await query.ToListAsync(),
            QueryInclude<UserGroupUser>.Define(
                x => x.Include(i => i.UserGroup)));

        var query = await GetAdminListItemsFromDbAsync(rolesOfUsers);

        foreach (var userGroup in userGroups)
        {
            // UserId is converted to a string to compare with the string Id. A user who belongs to
            // several groups gets one entry per membership.
            foreach (var user in query.Where(x => x.Id == Convert.ToString(userGroup.UserId)).ToList())
            {
                user.Groups.Add(GetGroups(userGroup, user.Id));
            }
        }

        // Wrapping the list with AsQueryable lets dynamic-string filters and expression filters
        // chain the same way.
        var finalQuery = query.AsQueryable();

        // Apply custom filter expression first (before other filters)
        var customExpr = AdminListExpressionTextBuilder.GetCustomFilterString(filter, RuntimeContext.TimeZoneOffset);
        if (!string.IsNullOrEmpty(customExpr))
            finalQuery = finalQuery.Where(customExpr);

        // Find returns only the first custom filter for each element, so any later filter on the
        // same element is ignored.
        var filterByGroup = filter.CustomFilters.Find(x => x.FilterElement == FilterElements.UserGroup);
        if (filterByGroup != null)
        {
            // Equals and NotIn match on a substring of the group name, so a Value of "Sales" with
            // Equals matches a group named "Sales East". NotEqual compares group ids and parses
            // Value with Convert.ToInt32. NotApplicable compares whole names. Any other operator
            // leaves the query as it is.
            switch (filterByGroup.ConditionOperator)
            {
                case FilterConditions.NotIn:
                    finalQuery = finalQuery
                        .Where(x => !x.Groups.Any(a => a.Groups.Contains(filterByGroup.Value!)));
                    break;
                case FilterConditions.Equals:
                    finalQuery = finalQuery
                        .Where(x => x.Groups.Any(a => a.Groups.Contains(filterByGroup.Value!)));
                    break;
                case FilterConditions.NotEqual:
                    finalQuery = finalQuery
                        .Where(x => !x.Groups.Any(a => a.Id == Convert.ToInt32(filterByGroup.Value)));
                    break;
                case FilterConditions.NotApplicable:
                    finalQuery = finalQuery.Where(x => x.Groups.All(a => a.Groups != filterByGroup.Value));
                    break;
                case FilterConditions.StartsWith:
                    finalQuery = finalQuery
                        .Where(x => x.Groups.Any(a => a.Groups.StartsWith(filterByGroup.Value!)));
                    break;
                case FilterConditions.EndsWith:
                    finalQuery = finalQuery
                        .Where(x => x.Groups.Any(a => a.Groups.EndsWith(filterByGroup.Value!)));
                    break;
            }
        }

        // A custom filter with a Boolean value type is treated as the AD flag. Only the exact
        // string "true" selects AD users; any other value selects non-AD users.
        var filterByType = filter.CustomFilters.Find(x => x.ValueType == FilterValueTypes.Boolean);
        if (filterByType != null)
        {
            finalQuery = filterByType.Value == "true"
                ? finalQuery.Where(x => x.AD == true)
                : finalQuery.Where(x => x.AD == false);
        }

        var filterByStatus = filter.CustomFilters.Find(x => x.FieldId == "Status");
        if (filterByStatus != null)
        {
            // Status holds only "Active" or "Blocked", as set in GetAdminListItemsFromDbAsync.
            finalQuery = finalQuery.Where(x => x.Status == filterByStatus.Value);
        }

        var filterByRoles = filter.CustomFilters.Find(x => x.FieldId == "Roles");
        if (filterByRoles != null)
            finalQuery = finalQuery.Where(x => x.Roles.Any(a => a.Id == filterByRoles.Value));

        var filterByGroups = filter.CustomFilters.Find(x => x.FieldId == "UserGroups");
        if (filterByGroups != null)
            finalQuery = finalQuery.Where(x => x.Groups.Any(a => a.Id.ToString() == filterByGroups.Value));

        // Apply structured filter last
        finalQuery = finalQuery.Where(filter.ToExpression());

        if (sorters == null || sorters.Length == 0)
        {
            // Ordering by Id when no sorter is given keeps page boundaries the same between calls.
            finalQuery = finalQuery.OrderBy(x => x.Id);
        }
        else
        {
            // Client field names pass through MapSortingField before the ordering is built.
            finalQuery = finalQuery.OrderBy(sorters.ToOrdering(MapSortingField));
        }

        var filteredQuery = finalQuery.Where(filter.ToExpression());


        // This is the number of accounts after all filters are applied, before paging.
        var count = filteredQuery.Count();

        // Paging runs after the count, so count reflects every match and not just this page.
        return new ListItemsResult<AdminListItem>(filteredQuery.Skip(skip).Take(take).ToList(), count);
    }

    /// <summary>
    /// Searches only the list passed in, not the database, and fills just Id, Name and Email.
    /// </summary>
    public AdminListItem GetById(List<MasterAppUser> items, string id)
    {
        var user = items.Find(x => x.Id == id)
                   ?? throw new EntityNotFoundException($"Can't find user with Id: {id}");
        return new AdminListItem
        {
            Id = user.Id,
            Name = user.UserName!,
            Email = user.Email!,
        };
    }

    private async Task<List<AdminListItem>> GetAdminListItemsFromDbAsync(
        Dictionary<string, IList<string>> rolesOfUsers)
    {
        // Returns one row per user, with employee and department fields joined in.
        var usersWithEmployeeCards = await _db.RunCustomQueryAsync<AspNetUserCustomQueryResultItem, List<AspNetUserCustomQueryResultItem>>(
            async queryProvider => await queryProvider.Query().ToListAsync());
        var allRoles = await _roleReadService.GetAllAsync();
        var result = new List<AdminListItem>();
        foreach (var user in usersWithEmployeeCards)
        {
            // Claims are fetched with one awaited call per user, one after another.
            var adClaim = (await _claimService.GetClaimsAsync(user.AspNetUserId))
                .FirstOrDefault(c => c.Type == "ActiveDirectoryAuthentication");

            // bool.TryParse ignores case, so "True" and "true" both count as AD. A missing claim
            // or a value that does not parse gives false.
            var isAD = adClaim != null && bool.TryParse(adClaim.Value, out var b) && b;

            var roles = GetRoles(rolesOfUsers, user.AspNetUserId, allRoles);

            // A missing lockout end becomes MinValue, which always lies in the past.
            var lockoutEnd = user.LockoutEnd.HasValue ? user.LockoutEnd.GetValueOrDefault() : DateTimeOffset.MinValue;
            // With the flag "Active" and a lockout end one hour ahead, the user is "Blocked"; with
            // the flag "Active" and no lockout end, the user is "Active". Any other flag value
            // gives "Blocked".
            var status = user.AspNetUserLockoutEnabled == "Active" && lockoutEnd < DateTimeOffset.UtcNow
                ? "Active"
                : "Blocked";
            result.Add(new AdminListItem
            {
                Id = user.AspNetUserId,
                Name = user.AspNetUserName,
                Email = user.AspNetUserEmail,
                Roles = roles,
                AD = isAD,
                Status = status,
                EmployeeFullName = user.EmployeeFullName,
                DepartmentName = user.DepartmentName,
                EmployeeId = user.EmployeeId,
                DepartmentId = user.DepartmentId,
                Groups = new List<AccessGroupListItem>(),
            });
        }

        return result;
    }

    private string MapSortingField(string field)
    {
        var map = new Dictionary<string, string>
        {
            { "name", "Name" },
            { "status", "Status" },
            { "aD", "AD" }
        };
        // Unknown or empty names are returned unchanged, so "email" stays "email". Lookup is
        // case-sensitive, so "aD" maps to "AD" but "ad" does not.
        return string.IsNullOrEmpty(field) || !map.TryGetValue(field, out var mappedField) ? field : mappedField;
    }

    private List<UserRoleListItem> GetRoles(Dictionary<string, IList<string>> rolesOfUsers, string userId, List<MasterAppRole> allRoles)
    {
        var result = new List<UserRoleListItem>();
        foreach (var role in (List<string>)rolesOfUsers[userId])
        {
            result.Add(new UserRoleListItem
            {
                Id = allRoles.First(x => x.Name == role).Id,
                UserId = userId,
                Roles = role
            });
        }

        return result;
    }

    private AccessGroupListItem GetGroups(UserGroupUser groupUser, string userId)
    {
        // The item is keyed by UserGroupId, and its name comes from the UserGroup navigation that
        // ListAsync loads.
        return new AccessGroupListItem(groupUser.UserGroupId)
        {
            Groups = groupUser.UserGroup.Name,
            UserId = userId
        };
    }
}
