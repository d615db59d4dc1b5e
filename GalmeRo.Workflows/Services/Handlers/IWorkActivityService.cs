namespace GalmeRo.Workflows.Services.Handlers
{
    /// <summary>
    /// Runs the workflow activities defined in the sequence to pending works (the activities of which are to be run).
    /// </summary>
    public interface IWorkActivityService
    {
        /// <summary>
        /// Runs the given activities with the given parameters.
        /// </summary>
        /// <param name="runWorkCommands">The activities to be run as works with their context.</param>
        /// <param name="results">Results of earlier sequence activities.</param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<List<WorkResultModel>> RunWorkAsync(
            List<RunWorkCommand> runWorkCommands, 
            Dictionary<Guid, List<GalmeRo.Workflows.Contracts.Models.Parameters.ActivityResult>> results,
            CancellationToken cancellationToken);

        /// <summary>
        /// Stops the runnign works by forcing the handling of works to abort the remaining workflow graph.
        /// </summary>
        /// <returns></returns>
        Task StopWorksAsync(List<long> workDefinitionIds);

        /// <summary>
        /// Adds workItemsCount number of new WorkItems with the given queue and WorkDefinition ID
        /// </summary>
        /// <param name="workDefinitionId"></param>
        /// <param name="workItemsCount"></param>
        /// <param name="queueId"></param>
        /// <returns></returns>
        Task AddItemsToWorkQueueAsync(
            long workDefinitionId, 
            int workItemsCount, 
            long queueId,
            CancellationToken cancellationToken);
    }
}
