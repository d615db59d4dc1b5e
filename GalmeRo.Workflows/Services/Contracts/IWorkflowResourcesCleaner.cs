/*
 * Declares asynchronous cleanup of workflow resources with an optional cancellation token.
 */
namespace GalmeRo.Workflows.Services.Contracts;

public interface IWorkflowResourcesCleaner
{
    Task CleanAsync(CancellationToken? cancellationToken = null);
}
