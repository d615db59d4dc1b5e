/*
 * Stores event logs: CreateAsync returns the edit model whose id then feeds GetByIdAsync,
 * UpdateStatusAsync and RetryAsync.
 */
using System.Threading;
using System.Threading.Tasks;
using GalmeRo.EventHandling.Abstractions.Enums;
using GalmeRo.EventHandling.Abstractions.Models;

namespace GalmeRo.EventHandling.Abstractions.Services;

public interface IEventLogService
{
    /// <summary>
    /// Nullable, so an unknown id can yield null.
    /// </summary>
    Task<EventLogModelEdit?> GetByIdAsync(long id, CancellationToken cancellationToken = default);

    Task<EventLogModelEdit> CreateAsync(EventLogModelNew eventLog, CancellationToken cancellationToken = default);

    /// <summary>
    /// The error text is optional and can stay null for non-failure states.
    /// </summary>
    Task UpdateStatusAsync(long id, EventStatus status, string? error = null, CancellationToken cancellationToken = default);

    Task RetryAsync(long id, CancellationToken cancellationToken = default);
}
