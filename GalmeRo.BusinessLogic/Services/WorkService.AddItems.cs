using GalmeRo.BusinessLogic.Abstractions.Models.Work;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.BusinessLogic.Services;

public partial class WorkService
{
    /// <summary>
    /// Creates up to model.WorkItemsCount work items. A positive WorkQueueMaxUnhandledElements of
    /// the work definition caps the unhandled (New or in progress) items of the definition in its
    /// queue, so only the free slots are filled and a full queue gets no item. Callers hold the
    /// distributor lock, so counting and inserting are not interleaved with another launch.
    /// </summary>
    private async Task<List<long>> AddItemsToWorkQueueBase(WorkItemsForDataQueueModelCreate model,
        CancellationToken cancellationToken)
    {
        var workDefinition = await _databaseFactory.GetByIdOrThrowAsync<WorkDefinition>(model.WorkDefinitionId,
            cancellationToken: cancellationToken);

        var count = model.WorkItemsCount;

        if (workDefinition.WorkQueueMaxUnhandledElements is > 0)
        {
            var unhandledCount = await _databaseFactory.CountAsync<WorkItem>(w =>
                    w.WorkQueueId == workDefinition.WorkQueueId &&
                    w.WorkDefinitionId == workDefinition.Id &&
                    (w.WorkStatus == WorkStatus.New || w.WorkStatus == WorkStatus.InProgress),
                cancellationToken: cancellationToken);

            count = Math.Max(0, Math.Min(count, workDefinition.WorkQueueMaxUnhandledElements.Value - unhandledCount));
        }

        return await AddToWorkQueue(model, workDefinition, count, cancellationToken);
    }
}
