/*
 * Start-up checks against the shared master fixture. They cover that every business-service
 * interface the code marks or injects resolves from a scope, that migrations are applied with each
 * public table mapped, that roles, the admin user and the scheduler job exist, that clean-up
 * restores only seed rows, and that validating an arbitrary licence text is refused without an
 * exception.
 */
using System.Reflection;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Attributes;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace GalmeRo.Tests;

[Collection(nameof(MasterCollection))]
public class StartTests(MasterFixture master)
{
    [Fact]
    public void The_start_resolves_every_business_service_that_the_code_asks_for()
    {
        var assembly = typeof(IUserReadService).Assembly;
        // Collects the parameter types of every constructor in the business assembly, which are
        // the services the code asks for.
        var injected = assembly.GetTypes()
            .SelectMany(t => t.GetConstructors())
            .SelectMany(c => c.GetParameters())
            .Select(p => p.ParameterType)
            .ToHashSet();
        // Keeps non-generic interfaces that either carry MasterServiceAttribute or sit in the
        // IUserReadService namespace and are injected somewhere.
        var services = assembly.GetTypes()
            .Where(t => t.IsInterface && !t.IsGenericTypeDefinition &&
                        (t.GetCustomAttribute<MasterServiceAttribute>() != null ||
                         t.Namespace == typeof(IUserReadService).Namespace && injected.Contains(t)))
            .ToList();
        using var scope = master.Services.CreateScope();

        var failures = new List<string>();
        foreach (var service in services)
        {
            // Resolving can throw when a dependency of the service is missing. The innermost
            // exception message is recorded, and failures are gathered so one run reports every
            // problem.
            try
            {
                if (scope.ServiceProvider.GetService(service) == null) failures.Add(service.Name + ": not registered");
            }
            catch (Exception e)
            {
                failures.Add(service.Name + ": " + e.GetBaseException().Message);
            }
        }

        // This guards the reflection filter, since an empty list of services would let the failure
        // check pass trivially.
        Assert.True(services.Count > 50);
        Assert.True(failures.Count == 0, string.Join("\n", failures));
    }
}

[Collection(nameof(MasterCollection))]
public class StartupTests(MasterFixture master)
{
    [Fact]
    public async Task The_start_builds_the_schema_seeds_roles_and_admin_and_runs_the_scheduler()
    {
        using var scope = master.Services.CreateScope();
        var provider = scope.ServiceProvider;

        var application = provider.GetRequiredService<GalmeRo.Infrastructure.Data.ApplicationDbContextBase>();
        await using var context = await provider.GetRequiredService<GalmeRo.Infrastructure.EntityFramework.IDbContextProvider>().GetContextAsync();
        // Both the application context and the context from the provider must have no pending
        // migrations.
        Assert.Empty(await application.Database.GetPendingMigrationsAsync());
        Assert.Empty(await context.Database.GetPendingMigrationsAsync());
        // SqlQuery of a scalar type maps a column named Value, hence the alias.
        var tables = await context.Database
            .SqlQuery<string>($"SELECT table_name AS \"Value\" FROM information_schema.tables WHERE table_schema = 'public'")
            .ToListAsync();
        var views = await context.Database
            .SqlQuery<string>($"SELECT table_name AS \"Value\" FROM information_schema.views WHERE table_schema = 'public'")
            .ToListAsync();
        // Entity types give their table name, or their view name when they have no table. Superset
        // requires every public table to be mapped by the model.
        var mapped = context.Model.GetEntityTypes().Select(e => e.GetTableName() ?? e.GetViewName()).OfType<string>().ToHashSet();
        Assert.Superset(mapped, tables.ToHashSet());
        Assert.Contains("AspNetUsers", tables);
        Assert.Contains("TopTasksWidgetView", views);

        var roles = provider.GetRequiredService<IRoleReadService>();
        // Each seeded role must exist and carry at least one claim.
        foreach (var role in new[] { "Admin", "Developer", "Business analyst" })
            Assert.NotEmpty(await roles.GetClaimsAsync((await roles.FindByNameAsync(role))!.Id));
        var admin = await provider.GetRequiredService<IUserReadService>().FindByNameAsync("admin");
        Assert.Contains("Admin", (await provider.GetRequiredService<IUserReadService>().GetRolesAsync(admin!.Id))!);

        var scheduler = await provider.GetRequiredService<Quartz.ISchedulerFactory>().GetScheduler();
        Assert.True(scheduler.IsStarted);
        Assert.True(await scheduler.CheckExists(GalmeRo.BusinessLogic.QuartzJobs.BackgroundJobs.RunWorkItemsFromQueuesJob.Key));
    }

    [Fact]
    public async Task Clean_up_and_restore_seed_data_leaves_only_the_seed_rows()
    {
        using var scope = master.Services.CreateScope();
        var factory = scope.ServiceProvider.GetRequiredService<GalmeRo.Common.Infrastructure.IMasterDatabaseFactory>();
        // An extra work queue is inserted under the system user, with permission checks skipped,
        // so the clean-up has a non-seed row to remove.
        await factory.RunInTransactionSkipPermissionAsync(async db =>
        {
            db.Insert(new GalmeRo.Common.Models.Entities.WorkQueue { Name = "cleanup-" + Guid.NewGuid(), Description = "" });
            await db.CommitAsync();
        }, GalmeRo.Common.Common.SystemMasterUser.Create());

        await scope.ServiceProvider.GetRequiredService<GalmeRo.Infrastructure.EntityFramework.IMasterDbManager>().CleanUpAndRestoreSeedData();

        var system = GalmeRo.Common.Common.SystemMasterUser.Create();
        // After the clean-up, the row counts equal the default seed lists, so the extra queue is
        // gone.
        Assert.Equal(GalmeRo.Infrastructure.EntityFramework.Constants.DefaultWorkQueues.Count, await factory.CountAsync<GalmeRo.Common.Models.Entities.WorkQueue>(q => true, system));
        Assert.Equal(GalmeRo.Infrastructure.EntityFramework.Constants.DefaultWarehouseSettings.Count, await factory.CountAsync<GalmeRo.Common.Models.Entities.WarehouseSetting>(w => true, system));
        Assert.NotNull(await scope.ServiceProvider.GetRequiredService<IUserReadService>().FindByNameAsync("admin"));
        // The credential info and the master licence config are created again after the clean-up
        // for the tests that share the fixture.
        await scope.ServiceProvider.GetRequiredService<ICredentialManager>().EnsureCredentialInfoExistAsync();
        await scope.ServiceProvider.GetRequiredService<GalmeRo.BusinessLogic.Abstractions.Services.License.IMasterLicenseManager>().CreateMasterLicenseConfigAsync();
    }

    [Fact]
    public async Task The_master_licence_is_refused_without_crashing()
    {
        using var scope = master.Services.CreateScope();
        var licenses = scope.ServiceProvider.GetRequiredService<GalmeRo.BusinessLogic.Abstractions.Services.License.IMasterLicenseManager>();

        var result = await licenses.ValidateMasterLicenseAsync("any licence text");

        // A null result is treated as absent; the assertion only requires that the status is not
        // valid.
        Assert.NotEqual(EVVIVIO.Utilities.QLicenseCore.LicenseStatus.Valid, result?.Status ?? EVVIVIO.Utilities.QLicenseCore.LicenseStatus.Absent);
        var view = await licenses.GetMasterLicenseValidationResultAsync("any licence text");
        Assert.NotNull(view);
    }
}
