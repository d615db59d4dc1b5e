// Stands in for Elsa 3 (Elsa.Workflows.Runtime): the purger of bookmarks that can no longer be resumed.
// The stand-in has no bookmark queue; what it purges are the finished instances still held in memory
// (for example those cancelled at start-up), together with their bookmarks.

using Elsa.Workflows.Management;
using Elsa.Workflows.Management.Filters;

namespace Elsa.Workflows.Runtime;

public interface IBookmarkQueuePurger
{
    Task PurgeAsync(CancellationToken cancellationToken = default);
}

public class DefaultBookmarkQueuePurger : IBookmarkQueuePurger
{
    private readonly IWorkflowInstanceManager _workflowInstanceManager;

    public DefaultBookmarkQueuePurger(IWorkflowInstanceManager workflowInstanceManager)
    {
        _workflowInstanceManager = workflowInstanceManager;
    }

    public Task PurgeAsync(CancellationToken cancellationToken = default) =>
        _workflowInstanceManager.DeleteAsync(new WorkflowInstanceFilter { WorkflowStatus = WorkflowStatus.Finished }, cancellationToken);
}
