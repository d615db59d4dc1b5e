// Stands in for Elsa 3 (Elsa.Workflows.Management): the management module's configuration; the stand-in
// keeps definitions and instances in memory, so there is nothing to set.

namespace Elsa.Workflows.Management;

public sealed class WorkflowManagementFeature
{
    internal WorkflowManagementFeature()
    {
    }
}
