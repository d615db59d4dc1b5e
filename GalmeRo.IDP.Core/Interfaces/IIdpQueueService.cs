/*
 * Contract for the processing queue. It adds a file under a process, fetches items by status, Guid
 * or id, changes an item's status and stores its template result.
 */
using GalmeRo.Common.Enums;
using GalmeRo.IDP.Core.Models.Entities;
using GalmeRo.IDP.Core.SerializationTypes;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace GalmeRo.IDP.Core.Interfaces
{
    public interface IIdpQueueService
    {
        Task<IdpQueueItem> AddItem(long processId, IdpFile file);
        /// <summary>
        /// This overload takes both a current and a new status, plus an optional process name.
        /// </summary>
        Task<IdpQueueItem> GetItem(IdpQueueItemStatus currentStatus, IdpQueueItemStatus newStatus, CancellationToken token, string? processName = default);
        Task<IdpQueueItem> GetItem(Guid guid, CancellationToken token);
        Task<IdpQueueItem> GetItem(long id, CancellationToken token);
        Task SetStatus(long id, IdpQueueItemStatus status);

        Task UpdateResult(long id, IdpTemplateResult result);
    }
}
