/*
 * Brings the application and master databases, and in cluster mode the data protection key
 * database, to the current schema at startup, then seeds and repairs user and role data.
 * InitializeAsync fixes the order: application migrations, master migrations, default roles and
 * admin when no user exists, missing permission claims for the three built-in roles, key
 * migrations, credential info, a license config only on that first launch, role trimming, then the
 * workflow migrations. Seeding and permission errors are logged and swallowed, and the two guarded
 * migrations fall back to creating just the history table, so startup continues past them.
 */
using System.Security.Claims;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Configuration;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Abstractions.Services.License;
using GalmeRo.Common;
using GalmeRo.Common.Constants;
using GalmeRo.Common.Extensions;
using GalmeRo.Common.UserAuth;
using GalmeRo.Infrastructure.Data;
using GalmeRo.Infrastructure.EntityFramework;
using GalmeRo.Infrastructure.UserAuth;

namespace Master.Data;

public class DbInitializer : IDbInitializer
{
    private readonly ApplicationDbContextBase _applicationDbContext;
    private readonly IMasterLicenseManager _masterLicenseManager;
    private readonly IDbContextProvider _dbContextProvider;
    /// <summary>
    /// Wrapped in Lazy so the key context is built only when the cluster branch asks for it;
    /// ApplyDataProtectionMigrationAsync disposes it after use.
    /// </summary>
    private readonly Lazy<DataProtectionKeysDbContextBase> _dataProtectionKeysDbContext;
    private readonly IUserReadService _userReadService;
    private readonly IUserWriteService _userWriteService;
    private readonly IClaimService _claimService;
    private readonly IRoleReadService _roleReadService;
    private readonly IRoleWriteService _roleWriteService;
    private readonly ICredentialManager _credentialManager;
    private readonly ILogger<DbInitializer> _logger;
    private readonly IConfiguration _configuration;
    private readonly SecurityConfiguration _securityConfiguration;
    private readonly IEmployeeCardService _employeeCardService;
    private readonly IWorkflowMigrator _workflowMigrator;

    public DbInitializer(
        IMasterLicenseManager masterLicenseManager,
        IDbContextProvider dbContextProvider,
        IUserReadService userReadService,
        IUserWriteService userWriteService,
        IClaimService claimService,
        IRoleReadService roleReadService,
        IRoleWriteService roleWriteService,
        ICredentialManager credentialManager,
        ILogger<DbInitializer> logger,
        IConfiguration configuration,
        ApplicationDbContextBase applicationDbContext,
        Lazy<DataProtectionKeysDbContextBase> dataProtectionKeysDbContext,
        SecurityConfiguration securityConfiguration,
        IEmployeeCardService employeeCardService,
        IWorkflowMigrator workflowMigrator
    )
    {
        _applicationDbContext = applicationDbContext;
        _dbContextProvider = dbContextProvider;
        _masterLicenseManager = masterLicenseManager;
        _dataProtectionKeysDbContext = dataProtectionKeysDbContext;
        _userReadService = userReadService;
        _userWriteService = userWriteService;
        _claimService = claimService;
        _roleReadService = roleReadService;
        _roleWriteService = roleWriteService;
        _credentialManager = credentialManager;
        _logger = logger;
        _configuration = configuration;
        _securityConfiguration = securityConfiguration;
        _employeeCardService = employeeCardService;
        _workflowMigrator = workflowMigrator;
    }

    public async Task InitializeAsync()
    {
        // Set only when this start found no users and seeding finished; it later limits license
        // config creation to that first launch.
        bool masterLaunchOnDatabaseWithNoUsers = false;
        await ApplyApplicationMigrationAsync();
        using MasterDbContextBase context = await _dbContextProvider.GetContextAsync();

        // Unlike the other two migrations this call has no catch, so a failure here stops
        // InitializeAsync before any seeding.
        await context.Database.MigrateAsync();

        try
        {
            // Create if no users exist
            IEnumerable<MasterAppUser> users = await _userReadService.GetAllAsync();
            if (!users.Any())
            {
                // If seeding throws, the flag below stays false and the catch logs the error.
                await CreateDefafultRolesAndAdminUserAsync();
                masterLaunchOnDatabaseWithNoUsers = true;
            }

            // Runs on every start so roles created earlier receive permissions added to these
            // arrays later; an exception for one role skips the calls after it in this block.
            await FillRoleWithPermissionsAsync("Developer", UserRoles.DEVELOPER_ROLE_PERMISSIONS);
            await FillRoleWithPermissionsAsync("Business analyst", UserRoles.BUSINESS_ANALYST_ROLE_PERMISSIONS);
            await FillRoleWithPermissionsAsync("Admin", UserRoles.ADMIN_ROLE_PERMISSIONS);
        }
        catch (Exception ex)
        {
            // Swallowed so credential, license and workflow steps still run after a seeding
            // failure.
            _logger.LogError(ex, "An error occured while initializing database");
        }

        // DataProtectionKeys migration
        if (_configuration.IsCluster())
            await ApplyDataProtectionMigrationAsync();

        await _credentialManager.EnsureCredentialInfoExistAsync();

        if (masterLaunchOnDatabaseWithNoUsers)
            await _masterLicenseManager.CreateMasterLicenseConfigAsync();

        // Runs after seeding, so a freshly created admin with its single Admin role is left
        // untouched.
        await ClearRolesOfUserAsync();
        // Both workflow migrations run on every start, the 30_31 step before the 31_32 step.
        await _workflowMigrator.MigrateAll_30_31Async();
        await _workflowMigrator.MigrateAll_31_32Async();
    }

    private async Task ApplyApplicationMigrationAsync()
    {
        // Fetched before the try so the catch can check for and create the history table.
        IHistoryRepository historyRepository = _applicationDbContext.GetService<IHistoryRepository>();
        try
        {
            await _applicationDbContext.Database.MigrateAsync();
        }
        catch (Exception ex)
        {
            // On any migration failure the error is logged; only the migrations history table is
            // created, and only when it is missing.
            _logger.LogError(ex, "An error occured while migrating the application database");
            if (!await historyRepository.ExistsAsync())
                await _applicationDbContext.Database.ExecuteSqlRawAsync(historyRepository.GetCreateScript());
        }
    }

    private async Task ApplyDataProtectionMigrationAsync()
    {
        // Reading Value creates the context on first access; await using disposes it when this
        // method returns.
        await using DataProtectionKeysDbContextBase dataProtectionKeysDbContext = _dataProtectionKeysDbContext.Value;
        try
        {
            await dataProtectionKeysDbContext.Database.MigrateAsync();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "An error occured while migrating the data protection keys database");
            IHistoryRepository historyRepository = dataProtectionKeysDbContext.GetService<IHistoryRepository>();
            if (!await historyRepository.ExistsAsync())
                await dataProtectionKeysDbContext.Database.ExecuteSqlRawAsync(historyRepository.GetCreateScript());
        }
    }

    private async Task ClearRolesOfUserAsync()
    {
        if (!_securityConfiguration.OnlyOneRoleForUser)
            return;

        var users = await _userReadService.GetAllAsync();
        if (users is null)
            return;

        foreach (var user in users)
        {
            // Keeps the first role in the order GetRolesAsync returns and removes the rest: roles
            // [Admin, Developer] leave Admin, and zero or one role makes no remove call.
            var roles = (await _userReadService.GetRolesAsync(user.Id)).Skip(1);
            if (roles.Any())
                await _userWriteService.RemoveFromRolesAsync(user.Id, roles);
        }
    }

    /// <summary>
    /// Creates the three built-in roles whose names InitializeAsync later fills with permissions,
    /// then a default admin account.
    /// </summary>
    private async Task CreateDefafultRolesAndAdminUserAsync()
    {
        await _roleWriteService.CreateAsync(new MasterAppRole("Admin"));
        await _roleWriteService.CreateAsync(new MasterAppRole("Developer"));
        await _roleWriteService.CreateAsync(new MasterAppRole("Business analyst"));

        MasterAppUser user = new()
        {
            UserName = "admin",
            Email = "admin@admin.ru",
            EmailConfirmed = true
        };

        const string password = "Admin1Default@";

        var result = await _userWriteService.CreateAsync(user, password, true);
        // Role assignment and the employee card happen only on success; a failed result is neither
        // logged nor thrown, leaving the roles without an admin.
        if (result.Succeeded)
        {
            await _userWriteService.AddToRoleAsync(user.Id, "Admin");
            await _employeeCardService.CreateEmptyEmployeeCardAsync(user.Id);
        }
    }

    /// <summary>
    /// Throws through the caller's catch when the role is missing. Every expected claim that is not
    /// stored is added; extra claims are never removed.
    /// </summary>
    private async Task FillRoleWithPermissionsAsync(string roleName, string[] rolePermissions)
    {
        var role = await _roleReadService.FindByNameAsync(roleName);
        // Only claims of type RolePermission are compared; claims of other types are ignored.
        var roleClaims = (await _roleReadService.GetClaimsAsync(role.Id))
            .Where(w => w.Type == "RolePermission")
            .ToList();

        // Example: expected [A, B, C] with stored [A, C] adds only B; when all are stored nothing
        // is written.
        if (rolePermissions.Any(p => !roleClaims.Exists(x => x.Value == p)))
        {
            foreach (var claimString in rolePermissions)
            {
                // roleClaims is not refreshed in the loop, so a value listed twice in
                // rolePermissions and missing from storage is added twice.
                if (!roleClaims.Exists(x => x.Value == claimString))
                {
                    await _roleWriteService.AddClaimAsync(role.Id, new Claim("RolePermission", claimString));
                }
            }
        }
    }
}
