/*
 * Contract for soft-stop checks, either on a work item, with setActFlag defaulting to true, or on
 * a work definition id through a passed database.
 */
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.Common.Services.Abstractions;

public interface IWorkSoftStopRecordService
{
    Task<bool> CheckActualSoftStopAsync(WorkItem workItem, bool setActFlag = true);
    Task<bool> IsWorkSoftStoppingAsync(IMasterDataBase db, long workDefinitionId);
}
