// Stands in for Elsa 3 (Elsa, Elsa.Workflows.Management, Elsa.Workflows.Runtime): registration of the
// stand-in engine and its in-memory stores, and the module configuration GalmeRo.Workflows.Elsa calls.

using Elsa.Common;
using Elsa.Features.Services;
using Elsa.Workflows;
using Elsa.Workflows.Management;
using Elsa.Workflows.Runtime;
using Microsoft.Extensions.DependencyInjection;

namespace Elsa.Extensions;

public static class ModuleExtensions
{
    /// <summary>
    /// Unlike Elsa, whose features choose the stores, this stub registers the in-memory singletons
    /// below whatever the callback sets.
    /// </summary>
    public static IServiceCollection AddElsa(this IServiceCollection services, Action<IModule>? configure = null)
    {
        services.AddSingleton<ISystemClock, SystemClock>();
        services.AddSingleton<IWorkflowRunner, WorkflowRunner>();

        services.AddSingleton<MemoryWorkflowInstanceStore>();
        services.AddSingleton<IWorkflowInstanceStore>(sp => sp.GetRequiredService<MemoryWorkflowInstanceStore>());
        services.AddSingleton<IWorkflowInstanceManager, WorkflowInstanceManager>();

        services.AddSingleton<MemoryWorkflowDefinitionStore>();
        services.AddSingleton<IWorkflowRegistry>(sp => sp.GetRequiredService<MemoryWorkflowDefinitionStore>());
        services.AddSingleton<IWorkflowDefinitionService>(sp => sp.GetRequiredService<MemoryWorkflowDefinitionStore>());
        services.AddSingleton<IWorkflowDefinitionManager>(sp => sp.GetRequiredService<MemoryWorkflowDefinitionStore>());

        services.AddScoped<IBookmarkQueuePurger, DefaultBookmarkQueuePurger>();

        configure?.Invoke(new Module());
        return services;
    }

    /// <summary>
    /// The callback's feature is discarded here; Elsa keeps it.
    /// </summary>
    public static IModule UseWorkflowManagement(this IModule module, Action<WorkflowManagementFeature>? configure = null)
    {
        configure?.Invoke(new WorkflowManagementFeature());
        return module;
    }

    public static IModule UseWorkflowRuntime(this IModule module, Action<WorkflowRuntimeFeature>? configure = null)
    {
        configure?.Invoke(new WorkflowRuntimeFeature());
        return module;
    }
}
