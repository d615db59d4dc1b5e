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
        var injected = assembly.GetTypes()
            .SelectMany(t => t.GetConstructors())
            .SelectMany(c => c.GetParameters())
            .Select(p => p.ParameterType)
            .ToHashSet();
        var services = assembly.GetTypes()
            .Where(t => t.IsInterface && !t.IsGenericTypeDefinition &&
                        (t.GetCustomAttribute<MasterServiceAttribute>() != null ||
                         t.Namespace == typeof(IUserReadService).Namespace && injected.Contains(t)))
            .ToList();
        using var scope = master.Services.CreateScope();

        var failures = new List<string>();
        foreach (var service in services)
        {
            try
            {
                if (scope.ServiceProvider.GetService(service) == null) failures.Add(service.Name + ": not registered");
            }
            catch (Exception e)
            {
                failures.Add(service.Name + ": " + e.GetBaseException().Message);
            }
        }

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
        Assert.Empty(await application.Database.GetPendingMigrationsAsync());
        Assert.Empty(await context.Database.GetPendingMigrationsAsync());
        var tables = await context.Database
            .SqlQuery<string>($"SELECT table_name AS \"Value\" FROM information_schema.tables WHERE table_schema = 'public'")
            .ToListAsync();
        Assert.Superset(new HashSet<string> { "AspNetUsers", "Agent", "WorkItem", "DataQueue", "WorkflowSchema", "EventLog", "NugetPackage", "qrtz_triggers", "TopTasksWidgetView" }, tables.ToHashSet());

        var roles = provider.GetRequiredService<IRoleReadService>();
        foreach (var role in new[] { "Admin", "Developer", "Business analyst" })
            Assert.NotEmpty(await roles.GetClaimsAsync((await roles.FindByNameAsync(role))!.Id));
        var admin = await provider.GetRequiredService<IUserReadService>().FindByNameAsync("admin");
        Assert.Contains("Admin", (await provider.GetRequiredService<IUserReadService>().GetRolesAsync(admin!.Id))!);

        var scheduler = await provider.GetRequiredService<Quartz.ISchedulerFactory>().GetScheduler();
        Assert.True(scheduler.IsStarted);
        Assert.True(await scheduler.CheckExists(GalmeRo.BusinessLogic.QuartzJobs.BackgroundJobs.RunWorkItemsFromQueuesJob.Key));
    }

    [Fact]
    public async Task The_master_licence_is_refused_without_crashing()
    {
        using var scope = master.Services.CreateScope();
        var licenses = scope.ServiceProvider.GetRequiredService<GalmeRo.BusinessLogic.Abstractions.Services.License.IMasterLicenseManager>();

        var result = await licenses.ValidateMasterLicenseAsync("any licence text");

        Assert.NotEqual(EVVIVIO.Utilities.QLicenseCore.LicenseStatus.Valid, result?.Status ?? EVVIVIO.Utilities.QLicenseCore.LicenseStatus.Absent);
        var view = await licenses.GetMasterLicenseValidationResultAsync("any licence text");
        Assert.NotNull(view);
    }
}
