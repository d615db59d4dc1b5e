/*
 * Contract for a cache of MasterUserCache entries per user, plus a registry of
 * CancellationTokenSource objects keyed by workflow id so a running workflow can be cancelled by
 * id. Reads and Remove take string ids, while adds and updates take Guids.
 */
using GalmeRo.BusinessLogic.Abstractions.UserAuth;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GalmeRo.BusinessLogic.Abstractions.Cache;

public interface IMasterUserCacheService
{    
    Task<MasterUserCache> GetOrCreateAsync(string id);
    Task AddAsync(Guid userId);
    Task UpdateAsync(Guid userId);
    Task UpdateAsync(List<Guid> userIds);
    void Remove(string userId);
    Task AddWorkflowCancellationTokenAsync(long workflowId, CancellationTokenSource cts);
    Task<CancellationTokenSource> GetWorkflowCancellationTokenAsync(long workflowId);
    /// <summary>
    /// The result is nullable, unlike GetWorkflowCancellationTokenAsync, so callers must handle
    /// null.
    /// </summary>
    Task<CancellationTokenSource?> TryToAddWorkflowCancellationTokenAsync(long workflowId);
    void RemoveWorkflowCancellationToken(long workflowId);
    Task CancelWorkflowRunningAsync(long workflowId);
}
