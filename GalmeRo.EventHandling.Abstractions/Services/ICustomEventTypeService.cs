/*
 * Persists custom event types: creation takes a separate "new" model and returns the edit model,
 * whose id then feeds GetByIdAsync, UpdateAsync and DeleteAsync.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using GalmeRo.EventHandling.Abstractions.Models;

namespace GalmeRo.EventHandling.Abstractions.Services;

public interface ICustomEventTypeService
{
    /// <summary>
    /// The nullable result lets a lookup report that no type matches.
    /// </summary>
    Task<CustomEventTypeModelEdit?> GetByIdAsync(long id, CancellationToken cancellationToken = default);

    /// <summary>
    /// Same edit model as the id lookup, found by name instead.
    /// </summary>
    Task<CustomEventTypeModelEdit?> GetByNameAsync(string name, CancellationToken cancellationToken = default);

    Task<IReadOnlyCollection<CustomEventTypeModelEdit>> GetAllActiveAsync(CancellationToken cancellationToken = default);

    Task<CustomEventTypeModelEdit> CreateAsync(CustomEventTypeModelNew eventType, CancellationToken cancellationToken = default);

    Task<CustomEventTypeModelEdit> UpdateAsync(CustomEventTypeModelEdit eventType, CancellationToken cancellationToken = default);

    Task DeleteAsync(long id, CancellationToken cancellationToken = default);
}
