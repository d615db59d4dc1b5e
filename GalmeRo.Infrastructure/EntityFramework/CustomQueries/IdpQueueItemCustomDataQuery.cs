/*
 * Builds a query that pairs each IDP queue item with the IDP file it names and flattens each pair
 * into a result row that carries the file name, with the newest queue items first.
 */
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Microsoft.FeatureManagement;
using GalmeRo.Common.Models.CustomQueryModels;
using GalmeRo.IDP.Core.Models.Entities;

namespace GalmeRo.Infrastructure.EntityFramework.CustomQueries;

internal sealed class IdpQueueItemCustomDataQuery : CustomDataQueryBase<IdpQueueCustomQueryResultItem>
{
    public IdpQueueItemCustomDataQuery(IFeatureManager featureManager)
        : base(featureManager)
    {
    }

    protected override IQueryable<IdpQueueCustomQueryResultItem> QueryInternal()
    {
        var queueItems = _dbContext.Set<IdpQueueItem>();

        // Crossing queue items with all files and then filtering on FileId works as an inner join,
        // so a queue item whose FileId matches no file yields no row; rows are then sorted by
        // CreateDate descending.
        return queueItems.SelectMany(
                queueItem => _dbContext.Set<IdpFile>(),
                (queueItem, file) => new { queueItem, file })
            .Where(q => q.queueItem.FileId == q.file.Id)
            .OrderByDescending(q => q.queueItem.CreateDate)
            .Select(q => new IdpQueueCustomQueryResultItem()
            {
                CreatedDate = q.queueItem.CreateDate,
                FinishedDate = q.queueItem.FinishedDate,
                Status = (int)q.queueItem.Status,
                IdpFileId = q.queueItem.FileId,
                IdpQueueItemId = q.queueItem.Id,
                ProcessId = q.queueItem.ProcessId,
                FileName = q.file.FileName,
                Guid = q.queueItem.Guid
            });
    }
}
