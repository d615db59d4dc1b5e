/*
 * Exercises the user, role, access-group, audit, stored-filter, cache, log-cleaner and
 * feature-flag services against one shared fixture. Most tests open their own DI scope from the
 * fixture's services, resolve what they need, run a sequence of calls and assert on what is read
 * back. Each test prefixes the names of its records so that searches and counts see only its own
 * rows among data left by other tests. Settings that outlive a test, such as the password history
 * length and the static feature manager, are changed inside try blocks and set back in finally.
 * SignIn puts a claims principal on the scope's HttpContext so that services acting for the
 * current user see that user.
 */
using System.Security.Claims;
using System.Text.Json;
using GalmeRo.BusinessLogic.Abstractions.Auth;
using GalmeRo.BusinessLogic.Abstractions.Cache;
using GalmeRo.BusinessLogic.Abstractions.Models.Audit;
using GalmeRo.BusinessLogic.Abstractions.Models.Cleaner;
using GalmeRo.BusinessLogic.Abstractions.Models.MasterUser;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Abstractions.UserAuth;
using GalmeRo.Common.Common;
using GalmeRo.Common.Constants;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Exceptions;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.Identity;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Services.Abstractions;
using GalmeRo.Common.UserAuth;
using GalmeRo.Common.ViewModels;
using GalmeRo.Common.ViewModels.Lists;
using GalmeRo.Infrastructure;
using GalmeRo.Infrastructure.UserAuth;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.FeatureManagement;

namespace GalmeRo.Tests;

/// <summary>
/// Tests in one xUnit collection share the MasterFixture instance and do not run in parallel with
/// each other, so the tests here run one at a time against the same services and stored data.
/// </summary>
[Collection(nameof(MasterCollection))]
public class UserAndSystemJobsTests(MasterFixture master)
{
    private static MasterUserModel NewUser(string name, params string[] roles) => new()
    {
        UserName = name, Email = name + "@example.org", Password = "Pa$$word1", ConfirmPassword = "Pa$$word1",
        PasswordChangeRequired = false, Status = UserStatus.Active, UserRoles = [.. roles], UserGroups = [],
    };

    /// <summary>
    /// Walks one account through creation, duplicate rejection, paged listing, a full edit, lockout
    /// after failed sign-ins, unblocking, password history, per-user settings and deletion,
    /// checking the stored state after each step.
    /// </summary>
    [Fact]
    public async Task J2_users_are_created_listed_edited_locked_unblocked_and_deleted()
    {
        // A fresh scope per test gives each test its own scoped services, which are disposed when
        // the test ends.
        using var scope = master.Services.CreateScope();
        var sp = scope.ServiceProvider;
        var list = sp.GetRequiredService<IUserListService>();
        var read = sp.GetRequiredService<IUserReadService>();
        var write = sp.GetRequiredService<IUserWriteService>();
        var lockOut = sp.GetRequiredService<ILockOutManager>();

        // The cast to Succeed makes a failed creation end the test with an InvalidCastException
        // rather than an assertion message.
        var ann = ((MasterUserOperationResult.Succeed)await list.CreateMasterUser(NewUser("j2-ann", "Developer"))).User;
        var bob = ((MasterUserOperationResult.Succeed)await list.CreateMasterUser(NewUser("j2-bob", "Business analyst"))).User;
        // "J2-ANN" differs from the existing "j2-ann" only in case, and the test expects exactly
        // one DuplicateUserName error, so user names are compared without regard to case.
        var duplicate = (MasterUserOperationResult.Failed)await list.CreateMasterUser(NewUser("J2-ANN"));
        Assert.Equal("DuplicateUserName", Assert.Single(duplicate.Result.Errors).Code);

        // The filter matches on the "j2-" prefix, which keeps users from other tests out of the
        // result; both sides are ordered because the list's order is not fixed here.
        var listed = await list.ListAsync(new UserListFilter { SearchTerm = "j2-" }, [], 0, 10);
        Assert.Equal(["j2-ann", "j2-bob"], listed.Items.Select(i => i.UserName).Order());
        // With a descending sort on userName and a page size of one, only "j2-bob" comes back,
        // while Total still reports 2, the count of all matching users rather than the size of the
        // page.
        var page = await list.ListAsync(new UserListFilter { SearchTerm = "j2-" }, [new() { Field = "userName", Dir = SortType.Desc }], 0, 1);
        Assert.Equal(("j2-bob", 2L), (Assert.Single(page.Items).UserName, page.Total));
        Assert.Equal(["Business analyst"], (await list.GetByIdAsync(Guid.Parse(bob.Id))).UserRoleNames);

        // The update replaces name, e-mail and roles together; ann keeps the same Id, so the user
        // is found afterwards by the new name "j2-anna".
        var edited = await list.FullUpdateUser(Guid.Parse(ann.Id), new MasterUserUpdateModel
            { UserName = "j2-anna", Email = "anna@example.org", UserRoles = ["Admin", "Developer"], UserGroups = [] });
        Assert.IsType<MasterUserOperationResult.Succeed>(edited);
        Assert.Equal("anna@example.org", (await read.FindByNameAsync("j2-anna"))!.Email);
        Assert.Equal(["Admin", "Developer"], (await read.GetRolesAsync(ann.Id))!.Order());

        // the configured number of failed sign-ins locks the account for the configured time
        var security = sp.GetRequiredService<SecurityConfiguration>();
        // The user is fetched again before every attempt so that each call sees the failure count
        // stored by the one before it. With a limit of 5, for example, attempts one to four do not
        // lock, the fourth reports 1 attempt left, and the fifth locks the account.
        var attempts = new List<HandleFailedLoginAttemptResult>();
        for (var i = 0; i < security.MaxFailedLoginAttempts; i++)
            attempts.Add(await lockOut.HandleFailedLoginAttemptAsync((await read.FindByIdAsync(bob.Id))!, SignInResult.Failed, false,
                new AuthenticationContext("j2-bob", "wrong", false, "127.0.0.1")));
        Assert.Equal("Invalid login or password, 1 attempt(s) left", attempts[^2].Message);
        Assert.True(attempts[^1].IsLockedOut && !attempts[^2].IsLockedOut);
        var lockedUntil = (await read.FindByIdAsync(bob.Id))!.LockoutEnd!.Value;
        // The lower bound is one minute short of the configured lockout so that the time spent
        // between locking and this check cannot fail the assertion.
        Assert.InRange(lockedUntil - DateTimeOffset.UtcNow, TimeSpan.FromMinutes(security.UserLockoutMinutes - 1), TimeSpan.FromMinutes(security.UserLockoutMinutes));
        Assert.True(lockOut.IsLockedOut((await read.FindByIdAsync(bob.Id))!));
        var unblock = sp.GetRequiredService<IUserUnblockService>();
        // While the lock has not yet run out, the unblock service leaves LockoutEnd set, as the
        // next line checks.
        await unblock.UnlockUser(bob.Id);
        Assert.NotNull((await read.FindByIdAsync(bob.Id))!.LockoutEnd);
        // Only after the lockout end is moved into the past does UnlockUser leave the account not
        // locked out.
        await lockOut.SetLockoutEndAsync(bob.Id, DateTimeOffset.UtcNow.AddMinutes(-1));
        await unblock.UnlockUser(bob.Id);
        Assert.False(lockOut.IsLockedOut((await read.FindByIdAsync(bob.Id))!));

        // an administrator's block and unblock
        Assert.IsType<UserLockoutResult.OperationSucceeded>(await list.LockUser(Guid.Parse(bob.Id), "holiday"));
        Assert.True(lockOut.IsLockedOut((await read.FindByIdAsync(bob.Id))!));
        Assert.IsType<UserLockoutResult.OperationSucceeded>(await list.UnlockUser(Guid.Parse(bob.Id), "back"));
        Assert.False(lockOut.IsLockedOut((await read.FindByIdAsync(bob.Id))!));
        Assert.IsType<UserLockoutResult.UserNotFound>(await list.LockUser(Guid.NewGuid(), "nobody"));

        // password history: a password used before is refused while the history is on
        var hashing = sp.GetRequiredService<IPasswordHashingService>();
        // A hash verifies against the password it was made from, and the same password hashed for
        // two different users gives two different hashes.
        Assert.True(hashing.VerifyPassword(bob.Id, "secret", hashing.HashPassword(bob.Id, "secret")));
        Assert.NotEqual(hashing.HashPassword(bob.Id, "secret"), hashing.HashPassword(ann.Id, "secret"));
        // The history length is set on the configuration resolved from the provider, and the
        // finally block sets it back to 0 so that later password changes do not see a history.
        security.PasswordHistoryLength = 3;
        try
        {
            Assert.True((await write.ChangePasswordAsync(bob.Id, "Pa$$word1", "Pa$$word2")).Succeeded);
            var reused = await write.ChangePasswordAsync(bob.Id, "Pa$$word2", "Pa$$word2");
            Assert.False(reused.Succeeded);
            Assert.True(await write.CheckPasswordAsync(bob.Id, "Pa$$word2"));
        }
        finally
        {
            security.PasswordHistoryLength = 0;
        }

        // user settings and table settings
        var settings = sp.GetRequiredService<IUserSettingsService>();
        // The second call for the same user id overwrites the first, so the stored row holds only
        // the later values.
        await settings.AddOrUpdateAsync(new UserSettings { UserId = Guid.Parse(bob.Id), NavBarCollapsed = true });
        await settings.AddOrUpdateAsync(new UserSettings { UserId = Guid.Parse(bob.Id), NavBarCollapsed = false, ShowIdpSubmenu = true });
        var stored = (await settings.GetUserSettingsAsync(Guid.Parse(bob.Id)))!;
        Assert.True(stored.ShowIdpSubmenu && !stored.NavBarCollapsed);
        var tables = sp.GetRequiredService<ITableSettingsService>();
        var user = sp.GetRequiredService<IMasterUser>();
        // Auto-refresh is switched per table name. For "Hosts" the interval read back is 30 even
        // though only the timer status was set.
        await tables.UpdateTimerStatusAsync("Agents", false, user);
        await tables.UpdateTimerStatusAsync("Hosts", true, user);
        Assert.False((await tables.ListTableSettingsAsync("Agents")).AutoRefreshEnabled);
        Assert.Equal(30, (await tables.ListTableSettingsAsync("Hosts")).AutoRefreshInterval);

        // Deleting the user also removes the user's settings; a second delete of the same id
        // returns Failed instead of throwing.
        Assert.IsType<MasterUserOperationResult.Succeed>(await list.DeleteMasterUser(Guid.Parse(bob.Id)));
        Assert.Null(await read.FindByIdAsync(bob.Id));
        Assert.Null(await settings.GetUserSettingsAsync(Guid.Parse(bob.Id)));
        Assert.IsType<MasterUserOperationResult.Failed>(await list.DeleteMasterUser(Guid.Parse(bob.Id)));
    }

    /// <summary>
    /// Checks that permission claims added to a new role reach its users through the user cache,
    /// the dependent-user lookup and the signed-in user, and that the database initializer puts
    /// back a permission removed from a seeded role.
    /// </summary>
    [Fact]
    public async Task J3_a_role_gives_its_permissions_to_its_users_and_the_seeded_roles_carry_their_sets()
    {
        using var scope = master.Services.CreateScope();
        var sp = scope.ServiceProvider;
        var roleWrite = sp.GetRequiredService<IRoleWriteService>();
        var roleRead = sp.GetRequiredService<IRoleReadService>();

        // CreateAsync fills role.Id, which the following claim calls use.
        var role = new MasterAppRole { Name = "j3 operator" };
        Assert.True((await roleWrite.CreateAsync(role)).Succeeded);
        foreach (var permission in new[] { PermissionEnum.DataQueueRead, PermissionEnum.RpaParameterRead })
            Assert.True((await roleWrite.AddClaimAsync(role.Id, new Claim(UserRoles.ROLE_PERMISSION_CLAIM_TYPE, permission.ToString()))).Succeeded);
        // Adding a claim to a role id that does not exist reports failure instead of throwing.
        Assert.False((await roleWrite.AddClaimAsync(Guid.NewGuid().ToString(), new Claim(UserRoles.ROLE_PERMISSION_CLAIM_TYPE, "AgentRead"))).Succeeded);
        var user = ((MasterUserOperationResult.Succeed)await sp.GetRequiredService<IUserListService>().CreateMasterUser(NewUser("j3carl", "j3 operator"))).User;

        // The cached user's permissions are the union of its roles' permission claims, parsed back
        // to PermissionEnum values.
        Assert.Equal([PermissionEnum.DataQueueRead, PermissionEnum.RpaParameterRead],
            (await sp.GetRequiredService<IMasterUserCacheService>().GetOrCreateAsync(user.Id)).UserRolesPermissionList.Order());
        Assert.Equal([Guid.Parse(user.Id)], await sp.GetRequiredService<IRolesService>().GetDependentUserIdsAsync(role.Id));
        var listed = await sp.GetRequiredService<IRoleListService>().ListAsync(new RolesListFilter { SearchTerm = "j3" }, null, 0, 10);
        Assert.Equal("j3 operator", Assert.Single(listed.Items).Name);

        // The current user is resolved only after the HttpContext holds the signed-in identity,
        // and it answers permission checks from that user's roles.
        SignIn(sp, user);
        var current = sp.GetRequiredService<IMasterUser>();
        Assert.True(await current.HasPermissionAsync(PermissionEnum.RpaParameterRead));
        Assert.False(await current.HasPermissionAsync(PermissionEnum.RpaParameterDelete));

        var analyst = (await roleRead.FindByNameAsync(UserRoles.BUSINESS_ANALYST_ROLE))!;
        var stray = new Claim(UserRoles.ROLE_PERMISSION_CLAIM_TYPE, "j3 stray");
        // The seeded Business analyst role is altered: its first seeded permission is removed and
        // a stray claim is added, and then the initializer runs again.
        await roleWrite.RemoveClaimAsync(analyst.Id, new Claim(UserRoles.ROLE_PERMISSION_CLAIM_TYPE, UserRoles.BUSINESS_ANALYST_ROLE_PERMISSIONS[0]));
        await roleWrite.AddClaimAsync(analyst.Id, stray);
        await sp.GetRequiredService<Master.Data.IDbInitializer>().InitializeAsync();
        // The stray claim is removed by the test itself before the comparison, so the loop below
        // checks only that the initializer restored the missing permission and that the seeded
        // roles hold exactly their constant permission lists.
        await roleWrite.RemoveClaimAsync(analyst.Id, stray);

        foreach (var (name, permissions) in new[] { (UserRoles.ADMIN_ROLE, UserRoles.ADMIN_ROLE_PERMISSIONS),
                     (UserRoles.DEVELOPER_ROLE, UserRoles.DEVELOPER_ROLE_PERMISSIONS), (UserRoles.BUSINESS_ANALYST_ROLE, UserRoles.BUSINESS_ANALYST_ROLE_PERMISSIONS) })
        {
            var claims = await roleRead.GetClaimsAsync((await roleRead.FindByNameAsync(name))!.Id);
            // Only claims of the permission type are compared, and both sides are sorted, so the
            // order of claims does not matter.
            Assert.Equal(permissions.Order(), claims.Where(c => c.Type == UserRoles.ROLE_PERMISSION_CLAIM_TYPE).Select(c => c.Value).Order());
        }
    }

    /// <summary>
    /// Links the "j4 sales" access group to a user group for the developer role, puts a user in
    /// that group, and checks that after sign-in the user reads and writes only records that have
    /// no access group or that belong to "j4 sales".
    /// </summary>
    [Fact]
    public async Task J4_a_user_sees_only_the_records_of_the_access_groups_given_to_its_user_group()
    {
        using var scope = master.Services.CreateScope();
        var sp = scope.ServiceProvider;
        var accessGroups = sp.GetRequiredService<IAccessGroupsService>();
        var factory = sp.GetRequiredService<IMasterDatabaseFactory>();

        var sales = await accessGroups.CreateAsync(new AccessGroup { Name = "j4 sales" });
        var finance = await accessGroups.CreateAsync(new AccessGroup { Name = "j4 finance" });
        var team = await sp.GetRequiredService<IUserGroupsService>().CreateAsync(new UserGroup { Name = "j4 team" });
        var developer = await sp.GetRequiredService<IRoleReadService>().FindByNameAsync(UserRoles.DEVELOPER_ROLE);
        // The link names the developer role's id, and the member created below holds that role.
        await accessGroups.AddAccessGroupUserGroupAsync(sales.Id, team.Id, Guid.Parse(developer!.Id));
        // MasterUserModel is a record, so `with` copies the model and sets only UserGroups.
        var member = NewUser("j4dora", UserRoles.DEVELOPER_ROLE) with { UserGroups = [team.Id] };
        var user = ((MasterUserOperationResult.Succeed)await sp.GetRequiredService<IUserListService>().CreateMasterUser(member)).User;
        // Three parameters: one in sales, one in finance and one with no access group; the last
        // stays visible to everyone in the checks below.
        var parameters = new[] { ("j4.sales", (long?)sales.Id), ("j4.finance", finance.Id), ("j4.open", null) }
            .Select(p => new RpaParameter { Key = p.Item1, Value = "v", AccessGroupId = p.Item2 }).ToList();
        await factory.RunInTransactionAsync(async db =>
        {
            foreach (var parameter in parameters) db.Insert(parameter);
            await db.CommitAsync();
        });

        var eli = ((MasterUserOperationResult.Succeed)await sp.GetRequiredService<IUserListService>().CreateMasterUser(NewUser("j4eli"))).User;
        var facade = sp.GetRequiredService<IUserGroupsFacadeListService>();
        // Eli's id is passed twice, but the listing below shows each participant once.
        await facade.UpdateUserGroupParticipants(team.Id, [Guid.Parse(user.Id), Guid.Parse(eli.Id), Guid.Parse(eli.Id)], default);
        var groups = await facade.ListAsync(new UserGroupsFacadeListFilter(), [], 0, 0, 100, default);
        Assert.Equal(["j4dora", "j4eli"], groups.Items.Single(g => g.Name == "j4 team").Users.Order());

        SignIn(sp, user);
        // With the user signed in, the query returns only the open parameter and the sales
        // parameter; the finance parameter is filtered out.
        var seen = await factory.QueryAsync<RpaParameter, List<string>>(q => q.Where(p => p.Key.StartsWith("j4.")).Select(p => p.Key).ToListAsync());
        Assert.Equal(["j4.open", "j4.sales"], seen.Order());
        Assert.Equal([sales.Id], await sp.GetRequiredService<IMasterUser>().GetAccessGroupIdsAsync());
        Assert.Equal("j4.sales", (await factory.GetByIdAsync<RpaParameter>(parameters[0].Id))!.Key);
        // Reading a record from an access group the user lacks throws NotAuthorizedException
        // instead of returning null.
        await Assert.ThrowsAsync<NotAuthorizedException>(() => factory.GetByIdAsync<RpaParameter>(parameters[1].Id));

        // and may write only into its own access groups
        Task Add(string key, long group) => factory.RunInTransactionAsync(async db =>
        {
            db.Insert(new RpaParameter { Key = key, Value = "v", AccessGroupId = group });
            await db.CommitAsync();
        });
        await Add("j4.sales2", sales.Id);
        await Assert.ThrowsAsync<NotAuthorizedException>(() => Add("j4.finance2", finance.Id));
        // Counting as the system user sees all rows, and only "j4.sales2" ends with 2, so the
        // refused finance insert stored nothing.
        Assert.Equal(1, await factory.CountAsync<RpaParameter>(p => p.Key.StartsWith("j4.") && p.Key.EndsWith("2"), SystemMasterUser.Create()));
    }

    /// <summary>
    /// Checks that creating, blocking and unblocking a user, along with manual records, produce
    /// audit entries and admin history, and that with detailed audit on a plain user update is
    /// dropped while a roles record and a detailed record are kept.
    /// </summary>
    [Fact]
    public async Task J21_actions_write_audit_entries_and_admin_history_that_the_lists_read_back()
    {
        using var scope = master.Services.CreateScope();
        var sp = scope.ServiceProvider;
        var users = sp.GetRequiredService<IUserListService>();
        var helper = sp.GetRequiredService<IAuditHelperService>();
        var audit = sp.GetRequiredService<IAuditService>();

        // Creating the user writes a Create entry, and each lock and unlock writes an Update entry
        // in the Admin section carrying its comment.
        var eve = ((MasterUserOperationResult.Succeed)await users.CreateMasterUser(NewUser("j21eve"))).User;
        await users.LockUser(Guid.Parse(eve.Id), "holiday");
        await users.UnlockUser(Guid.Parse(eve.Id), "back");
        Assert.IsType<UserLockoutResult.UserNotFound>(await users.LockUser(Guid.NewGuid(), "j21 nobody"));
        await helper.AddAuditRecord(LoggableAction.Create, Sections.Roles.ToString(), 5, "role made", "j21 role");

        // with detailed audit on, plain create/update/delete records give way to the detailed ones, except in the
        // sections that no entity change covers (the roles here)
        MasterFeatureManager.InitializedFeatureManagement(new ConfigurationBuilder()
            .AddInMemoryCollection([new("FeatureManagement:IsDetailedAuditEnabled", "true")]).Build());
        try
        {
            await helper.AddAuditRecord(LoggableAction.Update, Sections.Roles.ToString(), 5, "kept", "j21 role");
            await helper.AddAuditRecord(LoggableAction.Update, Sections.Users.ToString(), 6, "skipped", "j21eve");
            await audit.AddAuditRecordAnywayAsync(new AuditRecord("admin", LoggableAction.Update, Sections.Users.ToString(),
                "renamed", ChangedObject: "6", ChangedObjectName: "j21eve", PropertyName: "Name", OldValue: "a", NewValue: "b"));
        }
        finally
        {
            // The feature manager is static, so it is re-initialized from the application's
            // configuration in finally to switch detailed audit off again for other tests.
            MasterFeatureManager.InitializedFeatureManagement(sp.GetRequiredService<IConfiguration>());
        }

        // Only entries whose ChangedObjectName starts with "j21" are read, which keeps entries of
        // other tests out.
        var filter = new AuditListFilter { CustomFilters = [new CustomFilterItem { FieldId = "ChangedObjectName",
            ValueType = FilterValueTypes.String, ConditionOperator = FilterConditions.StartsWith, Value = "j21" }] };
        var entries = (await audit.ListAsync(filter, [], 0, 50)).Items;
        // Entries are ordered by Id, which is the order they were written. The Replace removes the
        // creation comment that NewUser's empty roles and groups produce, so the Create entry
        // reads "Create Users j21eve". The "skipped" Users update made under detailed audit does
        // not appear.
        Assert.Equal(["Create Users j21eve", "Update Admin j21eve holiday", "Update Admin j21eve back", "Create Roles j21 role role made",
                "Update Roles j21 role kept", "Update Users j21eve renamed Name a>b"],
            entries.OrderBy(e => e.Id).Select(e => $"{e.Action} {e.Sections} {e.ChangedObjectName} {e.Comment}".Replace("User has been created with roles:  and groups: ", "").Trim()
                + (string.IsNullOrEmpty(e.PropertyName) ? "" : $" {e.PropertyName} {e.OldValue}>{e.NewValue}")));
        // Adding a Sections filter for Roles leaves the Create and the Update roles entries, so
        // Total is 2 while the page size of one returns a single item.
        var roleEntries = await audit.ListAsync(new AuditListFilter { CustomFilters = [.. filter.CustomFilters,
            new CustomFilterItem { FilterElement = FilterElements.Sections, ValueType = FilterValueTypes.SelectOneOf, Value = "Roles" }] }, [], 0, 1);
        Assert.Equal(2, roleEntries.Total);
        Assert.Single(roleEntries.Items);

        var history = await sp.GetRequiredService<IAdminHistoryListService>().ListAsync(new AdminHistoryListFilter { UserId = eve.Id }, [], 0, 10);
        Assert.Equal(["Blocked User blocked. Comment: holiday", "Active User unblocked. Comment: back"],
            history.Items.OrderBy(h => h.Id).Select(h => $"{h.Status} {h.Comment}"));
    }

    /// <summary>
    /// Checks that a stored filter set drops items for fields the list no longer offers, that the
    /// set filters the role list, that data lookups mask credentials, that external reads apply a
    /// predicate, and that dictionary items are matched without case.
    /// </summary>
    [Fact]
    public async Task J25_a_stored_filter_set_applies_to_the_role_list_and_the_lookups_answer_from_the_database()
    {
        using var scope = master.Services.CreateScope();
        var sp = scope.ServiceProvider;
        foreach (var name in new[] { "j25 alpha", "j25 beta", "x25 gamma" })
            await sp.GetRequiredService<IRoleWriteService>().CreateAsync(new MasterAppRole { Name = name });
        var stored = sp.GetRequiredService<IStoredFiltersService>();
        var user = sp.GetRequiredService<IMasterUser>();
        // The field definitions offer only "Name", so the "Gone" item below is dropped when the
        // set is read.
        var fields = new FilterSettingsViewModel([], [new FilterFieldDefinitionModel("Name", "Name", null)]);

        // an item whose field the list no longer offers is dropped when the set is read
        var id = await stored.Update(new StoredFilterSetModel { Title = "j25 roles", ListName = "Roles", CustomFilters =
        [
            new CustomFilterItem { FieldId = "Name", ConditionOperator = FilterConditions.StartsWith, Value = "j25" },
            new CustomFilterItem { FieldId = "Gone", ConditionOperator = FilterConditions.Contains, Value = "x" },
        ] }, fields, user);
        await stored.Update(new StoredFilterSetModel { Title = "a spare", ListName = "Roles" }, fields, user);
        // The set is marked as a favourite, and the expected order lists it before the other set.
        await stored.ToggleFavoriteStatus(id, true);
        var sets = await stored.List("Roles", fields, user);
        Assert.Equal(["j25 roles", "a spare"], sets.Select(s => s.Title));
        Assert.Equal("Name", Assert.Single(sets[0].CustomFilters).FieldId);

        var roles = await sp.GetRequiredService<IRoleListService>().ListAsync(new RolesListFilter { CustomFilters = sets[0].CustomFilters }, null, 0, 10);
        Assert.Equal(["j25 alpha", "j25 beta"], roles.Items.Select(r => r.Name).Order());
        // The lookup answers from the database with the matching role names, and "x25 gamma" does
        // not start with "j25".
        Assert.Equal(["j25 alpha", "j25 beta"], (await sp.GetRequiredService<IFiltersService>().ListUserRolesAsync("j25", null)).Select(p => p.Title));

        // the data select list hides credentials; external data reads entities through a predicate, and a predicate
        // naming what the entity lacks reads nothing
        var factory = sp.GetRequiredService<IMasterDatabaseFactory>();
        await factory.RunInTransactionAsync(async db =>
        {
            db.Insert(new RpaParameter { Key = "j25.url", Value = "http://x", Type = DataType.Text });
            // A value of the StandardCredential type is shown as asterisks in the data select
            // list, while the Text value is shown as stored.
            db.Insert(new RpaParameter { Key = "j25.login", Value = "secret", Type = DataType.StandardCredential });
            await db.CommitAsync();
        });
        var data = (await sp.GetRequiredService<ISelectListService>().ListData(true)).Where(d => d.Key.StartsWith("j25.")).ToList();
        Assert.Equal(["j25.login ******", "j25.url http://x"], data.Select(d => $"{d.Key} {d.Value}"));
        var external = sp.GetRequiredService<IExternalDataAccessService>();
        Assert.Equal(["j25.login", "j25.url"], (await external.ListEntriesAsync<RpaParameter, RpaParameter>(
            p => p.Key.StartsWith("j25.") && p.Description == null, p => p, CancellationToken.None)).Select(p => p.Key).Order());
        // The predicate reads UserGroups, which RpaParameter does not have, and the expected
        // result is an empty list rather than an exception.
        Assert.Empty(await external.ListEntriesAsync<RpaParameter, AccessGroup>(g => g.UserGroups != null, _ => new AccessGroup(), CancellationToken.None));

        // dictionary names are matched without case, so a name given twice is stored once
        var dictionary = sp.GetRequiredService<IDictionaryService>();
        // "J25OCR" and "j25pdf" match the names stored by the first call, so only "j25xml" is
        // added and the count of j25 tags is 3.
        await dictionary.EnsureItemsExistAsync<DependencyTag>(["j25ocr", " j25pdf "]);
        var tags = await dictionary.EnsureItemsExistAsync<DependencyTag>(["J25OCR", "j25pdf", "j25xml"]);
        Assert.Contains(tags, t => t.Name == "j25xml");
        Assert.Equal(3, await factory.CountAsync<DependencyTag>(t => t.Name.StartsWith("j25")));
    }

    /// <summary>
    /// Checks the memory cache's get-or-add, how the user cache picks up a role's new permission,
    /// and how the log cleaner counts, deletes and reports dates using ten logs one minute apart.
    /// </summary>
    [Fact]
    public async Task J26_caches_follow_role_changes_and_the_log_cleaner_removes_the_oldest_logs()
    {
        using var scope = master.Services.CreateScope();
        var sp = scope.ServiceProvider;

        var cache = sp.GetRequiredService<IMemoryCacheService<string>>();
        var calls = 0;
        // Build counts its calls, so a second result of "built 1" shows the cached value was
        // returned without running Build again.
        Task<string> Build() => Task.FromResult($"built {++calls}");
        Assert.Equal("built 1", await cache.GetCacheOrAddNewAsync("j26", Build));
        Assert.Equal("built 1", await cache.GetCacheOrAddNewAsync("j26", Build));
        cache.Remove("j26");
        Assert.False(cache.Exists("j26"));

        // a cached user keeps its permissions until the cache is updated; an uncached one is not built by an update
        var role = new MasterAppRole { Name = "j26 reader" };
        await sp.GetRequiredService<IRoleWriteService>().CreateAsync(role);
        var users = sp.GetRequiredService<IUserListService>();
        var fay = ((MasterUserOperationResult.Succeed)await users.CreateMasterUser(NewUser("j26fay", role.Name))).User;
        var gil = ((MasterUserOperationResult.Succeed)await users.CreateMasterUser(NewUser("j26gil", role.Name))).User;
        var userCache = sp.GetRequiredService<IMasterUserCacheService>();
        Assert.Empty((await userCache.GetOrCreateAsync(fay.Id)).UserRolesPermissionList);
        await sp.GetRequiredService<IRoleWriteService>().AddClaimAsync(role.Id, new Claim(UserRoles.ROLE_PERMISSION_CLAIM_TYPE, "HostRead"));
        // Fay's cached entry still has no permissions after the claim is added; only UpdateAsync
        // rebuilds it.
        Assert.Empty((await userCache.GetOrCreateAsync(fay.Id)).UserRolesPermissionList);
        await userCache.UpdateAsync([Guid.Parse(fay.Id), Guid.Parse(gil.Id)]);
        Assert.Equal([PermissionEnum.HostRead], (await userCache.GetOrCreateAsync(fay.Id)).UserRolesPermissionList);
        // Gil was never cached, and UpdateAsync did not create an entry for gil.
        Assert.False(sp.GetRequiredService<IMemoryCacheService<MasterUserCache>>().Exists(gil.Id));

        // ten logs from a day long past: the statistic counts those before a date, the cleaner removes the oldest three
        var day = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        var factory = sp.GetRequiredService<IMasterDatabaseFactory>();
        // A single Insert of the work item stores the queue, work definition, project and ten logs
        // with it; the logs are at minutes 0 to 9.
        await factory.RunInTransactionAsync(async db =>
        {
            var queue = new WorkQueue { Name = "j26 queue" };
            db.Insert(new WorkItem
            {
                WorkQueue = queue, CreationTime = day,
                WorkDefinition = new WorkDefinition { Name = "j26 work", WorkQueue = queue, Project = new RpaProject { Name = "j26 project" } },
                Logs = [.. Enumerable.Range(0, 10).Select(i => new WorkItemLog { Time = day.AddMinutes(i), Message = $"j26 log {i}" })],
            });
            await db.CommitAsync();
        });
        var cleaner = sp.GetRequiredService<IWorkItemLogCleanerService>();
        // With DateTo at minute 4, the logs at minutes 0 to 3 count, giving 4 logs with the newest
        // at minute 3; the log at minute 4 itself is not counted.
        Assert.Equal(new LogsStatistic(4, day.AddMinutes(3)), await cleaner.GetLogsStatisticAsync(new CleanerSettings { DateTo = day.AddMinutes(4) }));
        // Removing the three oldest logs leaves minutes 3 to 9, which is 7 logs with the newest at
        // minute 9.
        await cleaner.CleanAsync(3);
        Assert.Equal(new LogsStatistic(7, day.AddMinutes(9)), await cleaner.GetLogsStatisticAsync(new CleanerSettings { DateTo = day.AddDays(1) }));

        // the cleaning reached the date of the last completed clean-up
        var processes = sp.GetRequiredService<IBackgroundProcessService>();
        foreach (var dateTo in new[] { day.AddMinutes(2), day.AddMinutes(5) })
            await processes.AddProcessAsync(BackgroundAction.TaskHistoryClean, JsonSerializer.Serialize(new CleanerSettings { DateTo = dateTo }), "admin", BackgroundProcessState.Completed);
        // Of the two completed clean-ups, the date reported is minute 5, the later one.
        Assert.Equal(day.AddMinutes(5), await cleaner.GetLogsDeletionTimeAsync());
        Assert.True(await processes.CheckStatesAsync(BackgroundAction.TaskHistoryClean, BackgroundProcessState.Completed));
        Assert.False(await processes.CheckStatesAsync(BackgroundAction.TaskHistoryClean, BackgroundProcessState.InProgress));
    }

    /// <summary>
    /// Checks that every flag in appsettings.json has the value the feature manager reports, and
    /// that a flag switched on by an added configuration source is listed as enabled and drops out
    /// after re-initialization.
    /// </summary>
    [Fact]
    public async Task J38_feature_flags_are_read_from_appsettings_and_a_missing_flag_is_off()
    {
        var features = master.Services.GetRequiredService<IFeatureManager>();
        // bool.Parse throws on any value that is not "true" or "false", which would fail the test.
        var file = new ConfigurationBuilder().AddJsonFile("appsettings.json").Build().GetSection("FeatureManagement")
            .GetChildren().ToDictionary(f => f.Key, f => bool.Parse(f.Value!));
        foreach (var (name, on) in file)
            Assert.Equal(on, await features.IsEnabledAsync(name));
        Assert.Equal(file["IsDetailedAuditEnabled"], MasterFeatureManager.IsDetailedAuditEnabled());
        Assert.Equal(file["UserGroupToAccessGroupPermissions"], MasterFeatureManager.IsUserGroupToAccessGroupPermissions());
        Assert.False(await features.IsEnabledAsync("AgentMonitoring"));
        Assert.False(MasterFeatureManager.IsAgentMonitoring());

        // a flag switched on in the settings is listed as enabled, and off again once the settings say so
        MasterFeatureManager.InitializedFeatureManagement(new ConfigurationBuilder().AddJsonFile("appsettings.json")
            .AddInMemoryCollection([new("FeatureManagement:UserGroupToAccessGroupPermissions", "true")]).Build());
        try
        {
            Assert.True(MasterFeatureManager.IsUserGroupToAccessGroupPermissions());
            Assert.Contains("UserGroupToAccessGroupPermissions", MasterFeatureManager.ListEnabledFeatures());
        }
        finally
        {
            MasterFeatureManager.InitializedFeatureManagement(master.Services.GetRequiredService<IConfiguration>());
        }
        Assert.DoesNotContain("UserGroupToAccessGroupPermissions", MasterFeatureManager.ListEnabledFeatures());
    }

    /// <summary>
    /// The request's signed-in user, as the sign-in puts it on the HttpContext.
    /// </summary>
    private static void SignIn(IServiceProvider sp, MasterAppUser user) =>
        sp.GetRequiredService<IHttpContextAccessor>().HttpContext = new DefaultHttpContext
        {
            User = new ClaimsPrincipal(new ClaimsIdentity([new Claim(ClaimTypes.NameIdentifier, user.Id), new Claim(ClaimTypes.Name, user.UserName!)], "test")),
        };
}
