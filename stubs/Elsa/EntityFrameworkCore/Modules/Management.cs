// Stands in for Elsa 3 (Elsa.EntityFrameworkCore): EF Core persistence for the management module.
// No-op configuration: the stand-in keeps definitions and instances in memory.

using Elsa.Workflows.Management;

namespace Elsa.EntityFrameworkCore.Modules.Management;

public sealed class EFCoreWorkflowManagementPersistenceFeature : PersistenceFeatureBase
{
    internal EFCoreWorkflowManagementPersistenceFeature()
    {
    }
}

public static class WorkflowManagementFeatureExtensions
{
    public static WorkflowManagementFeature UseEntityFrameworkCore(this WorkflowManagementFeature feature, Action<EFCoreWorkflowManagementPersistenceFeature>? configure = null)
    {
        configure?.Invoke(new EFCoreWorkflowManagementPersistenceFeature());
        return feature;
    }
}
