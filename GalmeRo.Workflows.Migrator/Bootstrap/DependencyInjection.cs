/*
 * Registers the migrator's data service, both schema converters and the migrator as scoped
 * services, so each DI scope gets its own instances, and returns the same collection so
 * registrations can be chained.
 */
using Microsoft.Extensions.DependencyInjection;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Workflows.Migrator.Converters;
using GalmeRo.Workflows.Migrator.Workflows;

namespace GalmeRo.Workflows.Migrator.Bootstrap;

public static class DependencyInjection
{
    public static IServiceCollection RegisterWorkflowsMigrator(this IServiceCollection services)
    {
        services.AddScoped<IWorkflowDataService, WorkflowDataService>();
        services.AddScoped<IWorkflow30To31Converter, Workflow30To31Converter>();
        services.AddScoped<IWorkflow31To32Converter, Workflow31To32Converter>();

        services.AddScoped<IWorkflowMigrator, WorkflowMigrator>();

        return services;
    }
}
