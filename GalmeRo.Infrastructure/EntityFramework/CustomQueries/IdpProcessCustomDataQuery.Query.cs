using GalmeRo.Common.Enums;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.IDP.Core.Models.Entities;

namespace GalmeRo.Infrastructure.EntityFramework.CustomQueries;

internal sealed partial class IdpProcessCustomDataQuery
{
    /// <summary>
    /// Lists the IDP processes with their queue items counted by status; the access group is the
    /// template's.
    /// </summary>
    protected override IQueryable<IdpProcessCustomQueryResultItem> QueryInternal() => _dbContext.Set<IdpProcess>()
        .Select(process => new IdpProcessCustomQueryResultItem
        {
            Id = process.Id,
            Guid = process.Guid,
            Name = process.Name,
            TotalFilesCount = _dbContext.Set<IdpQueueItem>().Count(item => item.ProcessId == process.Id),
            NewFilesCount = _dbContext.Set<IdpQueueItem>()
                .Count(item => item.ProcessId == process.Id && item.Status == IdpQueueItemStatus.Added),
            FilesInWorkCount = _dbContext.Set<IdpQueueItem>()
                .Count(item => item.ProcessId == process.Id && item.Status == IdpQueueItemStatus.Started),
            FilesCompletedCount = _dbContext.Set<IdpQueueItem>()
                .Count(item => item.ProcessId == process.Id
                               && (item.Status == IdpQueueItemStatus.Processed || item.Status == IdpQueueItemStatus.Finished)),
            FilesErrorCount = _dbContext.Set<IdpQueueItem>()
                .Count(item => item.ProcessId == process.Id && item.Status == IdpQueueItemStatus.StartingError),
            Status = process.Status,
            AccessGroupId = process.Template.AccessGroupId,
            CreatedOn = process.CreatedOn,
            ModifiedOn = process.ModifiedOn
        });
}
