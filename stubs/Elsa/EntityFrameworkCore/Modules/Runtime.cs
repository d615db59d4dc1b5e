// Stands in for Elsa 3 (Elsa.EntityFrameworkCore): EF Core persistence for the runtime module.
// No-op configuration: the stand-in keeps its runtime state in memory.

using Elsa.Workflows.Runtime;

namespace Elsa.EntityFrameworkCore.Modules.Runtime;

public sealed class EFCoreWorkflowRuntimePersistenceFeature : PersistenceFeatureBase
{
    internal EFCoreWorkflowRuntimePersistenceFeature()
    {
    }
}

public static class WorkflowRuntimeFeatureExtensions
{
    public static WorkflowRuntimeFeature UseEntityFrameworkCore(this WorkflowRuntimeFeature feature, Action<EFCoreWorkflowRuntimePersistenceFeature>? configure = null)
    {
        configure?.Invoke(new EFCoreWorkflowRuntimePersistenceFeature());
        return feature;
    }
}
