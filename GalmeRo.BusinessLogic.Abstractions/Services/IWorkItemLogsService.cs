/*
 * Writes work item logs either as a single entry from an agent id and string date, level and
 * message, as a batch, or as a LogModel, with or without a caller-supplied IMasterDataBase.
 */
using GalmeRo.BusinessLogic.Abstractions.Models.Logs;
using GalmeRo.Common.Infrastructure;

namespace GalmeRo.BusinessLogic.Abstractions.Services
{
    public interface IWorkItemLogsService
    {
        Task WriteLog(long agentId, string logDate, string logLevel, string logMessage);
        Task WriteLogsAsync(LogsBatchModel logsBatch);
        Task WriteLogsAsync(IMasterDataBase db, LogModel logModel);
        Task WriteLogsAsync(LogModel logModel);
    }
}
