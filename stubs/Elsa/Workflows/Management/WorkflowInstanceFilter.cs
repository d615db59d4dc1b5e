// Stands in for Elsa 3 (Elsa.Workflows.Management): selects stored workflow instances; unset fields match all.

using Elsa.Workflows.Management.Entities;

namespace Elsa.Workflows.Management.Filters;

public sealed class WorkflowInstanceFilter
{
    public string? Id { get; set; }

    public WorkflowStatus? WorkflowStatus { get; set; }

    internal bool Matches(WorkflowInstance instance) =>
        (Id is null || instance.Id == Id) && (WorkflowStatus is null || instance.Status == WorkflowStatus);
}
