/*
 * Tracks handler runs: CreateAsync returns the stored edit model, whose id UpdateStatusAsync later
 * takes, and GetByEventLogIdAsync gathers the handler logs of one event log.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using GalmeRo.EventHandling.Abstractions.Enums;
using GalmeRo.EventHandling.Abstractions.Models;

namespace GalmeRo.EventHandling.Abstractions.Services;

public interface IEventHandlerLogService
{
    Task<EventHandlerLogModelEdit> CreateAsync(EventHandlerLogModelNew log, CancellationToken cancellationToken = default);

    /// <summary>
    /// Error and result are optional, so a status change can be recorded without either.
    /// </summary>
    Task UpdateStatusAsync(long id, HandlerExecutionStatus status, string? error = null, string? result = null, CancellationToken cancellationToken = default);

    Task<List<EventHandlerLogModelEdit>> GetByEventLogIdAsync(long eventLogId, CancellationToken cancellationToken = default);
}
