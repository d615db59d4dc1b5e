using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Services.Abstractions;

namespace GalmeRo.BusinessLogic.Services;

/// <summary>
/// A soft stop is recorded on the running work items by SoftStopFlag (set by
/// IWorkService.SoftStopWorkAsync/SoftStopWorkItemAsync, cleared when the item finishes); the item
/// stops after its current run. SoftStopActFlag records that the stop has been acted on.
/// </summary>
public class WorkSoftStopRecordService : IWorkSoftStopRecordService
{
    private readonly IMasterDatabaseFactory _databaseFactory;

    public WorkSoftStopRecordService(IMasterDatabaseFactory databaseFactory)
    {
        _databaseFactory = databaseFactory;
    }

    public async Task<bool> CheckActualSoftStopAsync(WorkItem workItem, bool setActFlag = true)
    {
        return await _databaseFactory.RunInTransactionAsync(async db =>
        {
            // The stored item is read, since the flag is set by another request while the caller
            // holds its own copy.
            var item = await db.GetByIdAsync<WorkItem>(workItem.Id);

            // Only a Started item with a pending soft stop is stopped; a finished item has the flag
            // cleared.
            if (item is not { WorkStatus: WorkStatus.InProgress, SoftStopFlag: true })
            {
                return false;
            }

            if (setActFlag && !item.SoftStopActFlag)
            {
                item.SoftStopActFlag = true;
                db.Update(item);
                await db.CommitAsync();
            }

            workItem.SoftStopFlag = item.SoftStopFlag;
            workItem.SoftStopActFlag = item.SoftStopActFlag;
            return true;
        });
    }

    public async Task<bool> IsWorkSoftStoppingAsync(IMasterDataBase db, long workDefinitionId)
    {
        // The definition is soft stopping while any of its Started items still carries the flag.
        return await db.AnyAsync<WorkItem>(p =>
            p.WorkDefinitionId == workDefinitionId && p.WorkStatus == WorkStatus.InProgress && p.SoftStopFlag);
    }
}
