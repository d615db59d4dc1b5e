/*
 * Stores custom event types through the master database factory and keeps the event type registry
 * in step with what was committed. AutoMapper converts between the stored entity and the new and
 * edit models. Each write runs inside a transaction, and the registry is updated only after that
 * transaction call returns. Updates unregister the Id and then register it again with the new name
 * and schema, and deletes unregister the Id.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using GalmeRo.Common.Infrastructure;
using GalmeRo.EventHandling.Abstractions.Models;
using GalmeRo.EventHandling.Abstractions.Services;
using GalmeRo.EventHandling.Contracts.Models;
using GalmeRo.EventHandling.Core.Data.Models;

namespace GalmeRo.EventHandling.Services;

/// <summary>
/// Service for managing custom event types.
/// </summary>
public sealed class CustomEventTypeService : ICustomEventTypeService
{
    /// <summary>
    /// Serves both the plain reads and the transactional writes below.
    /// </summary>
    private readonly IMasterDatabaseFactory _databaseFactory;
    /// <summary>
    /// Holds the in-memory view of custom types, fed the Id, name and schema after each create,
    /// update or delete.
    /// </summary>
    private readonly IEventTypeRegistry _eventTypeRegistry;
    private readonly IMapper _mapper;

    /// <summary>
    /// Initializes a new instance of the <see cref="CustomEventTypeService"/> class.
    /// </summary>
    /// <param name="databaseFactory">The database factory.</param>
    /// <param name="eventTypeRegistry">The event type registry for dynamic event type validation.</param>
    /// <param name="mapper">The object mapper.</param>
    public CustomEventTypeService(
        IMasterDatabaseFactory databaseFactory,
        IEventTypeRegistry eventTypeRegistry,
        IMapper mapper)
    {
        _databaseFactory = databaseFactory;
        _eventTypeRegistry = eventTypeRegistry;
        _mapper = mapper;
    }

    /// <inheritdoc />
    public async Task<CustomEventTypeModelEdit?> GetByIdAsync(long id, CancellationToken cancellationToken = default)
    {
        var result = await _databaseFactory.GetByIdAsync<CustomEventType>(id, cancellationToken: cancellationToken);

        return _mapper.Map<CustomEventTypeModelEdit?>(result);
    }

    /// <inheritdoc />
    public async Task<CustomEventTypeModelEdit?> GetByNameAsync(string name, CancellationToken cancellationToken = default)
    {
        // Rejects null, empty and whitespace-only names, such as "  ", before any query is run.
        if (string.IsNullOrWhiteSpace(name))
        {
            throw new ArgumentException("Name cannot be null or empty", nameof(name));
        }

        // If several rows share the name, the first one the query returns is used, and no match
        // gives null.
        var result = await _databaseFactory.QuerySingleAsync<CustomEventType>(
            async query => await query.FirstOrDefaultAsync(e => e.Name == name, cancellationToken));

        return _mapper.Map<CustomEventTypeModelEdit?>(result);
    }

    /// <inheritdoc />
    public async Task<IReadOnlyCollection<CustomEventTypeModelEdit>> GetAllActiveAsync(CancellationToken cancellationToken = default)
    {
        // The IsActive filter runs inside the query, so inactive rows are never loaded or mapped.
        var result = await _databaseFactory.QueryAsync<CustomEventType, CustomEventType>(
            async query => await query
                .Where(e => e.IsActive)
                .ToListAsync(cancellationToken));

        return _mapper.Map<IReadOnlyCollection<CustomEventTypeModelEdit>>(result);
    }

    /// <inheritdoc />
    public async Task<CustomEventTypeModelEdit?> CreateAsync(CustomEventTypeModelNew eventType, CancellationToken cancellationToken = default)
    {
        // The entity is mapped outside the transaction so this same instance can be read for its
        // Id after the commit and mapped again for the result.
        var newEventType = _mapper.Map<CustomEventType>(eventType);

        var newItemId = await _databaseFactory.RunInTransactionAsync(async db =>
        {
            db.Insert(newEventType);

            await db.CommitAsync(cancellationToken);

            // The key is set by the commit, not by the insert.
            return newEventType.Id;
        });

        // The Id comes from the committed entity, while the name and schema are taken from the
        // incoming model.
        _eventTypeRegistry.RegisterCustomEventType(newItemId, eventType.Name, eventType.DataSchema);

        // Mapping the entity rather than the input means the result carries the generated Id.
        return _mapper.Map<CustomEventTypeModelEdit?>(newEventType);
    }

    /// <inheritdoc />
    public async Task<CustomEventTypeModelEdit?> UpdateAsync(CustomEventTypeModelEdit eventType, CancellationToken cancellationToken = default)
    {
        // Declared outside the lambda so the loaded entity is still reachable after the
        // transaction for the registry and the return value.
        CustomEventType? existing = null;

        await _databaseFactory.RunInTransactionAsync(async db =>
        {
            existing = await db.GetByIdOrThrowAsync<CustomEventType>(eventType.Id, cancellationToken: cancellationToken);
            // Each editable field is copied onto the loaded entity, but the Id is not, so the row
            // being changed is always the one found by eventType.Id.
            existing.Name = eventType.Name;
            existing.DisplayName = eventType.DisplayName;
            existing.Description = eventType.Description;
            existing.DataSchema = eventType.DataSchema;
            existing.IsActive = eventType.IsActive;
            existing.AccessGroupId = eventType.AccessGroupId;
            existing.Category = eventType.Category;

            db.Update(existing);

            await db.CommitAsync(cancellationToken);
        });

        // Re-register the event type with updated schema
        _eventTypeRegistry.UnregisterCustomEventType(existing!.Id);
        // existing now holds the values just committed, so the registry receives the new name and
        // schema under the same Id.
        _eventTypeRegistry.RegisterCustomEventType(existing.Id, existing.Name, existing.DataSchema);

        return _mapper.Map<CustomEventTypeModelEdit?>(existing);
    }

    /// <inheritdoc />
    public async Task DeleteAsync(long id, CancellationToken cancellationToken = default)
    {
        await _databaseFactory.RunInTransactionAsync(async db =>
        {
            // The row is loaded first so the entity instance can be passed to Remove.
            var existing = await db.GetByIdOrThrowAsync<CustomEventType>(id, cancellationToken: cancellationToken);

            db.Remove(existing);

            // The registry entry for this Id is removed only after this commit call has returned.
            await db.CommitAsync(cancellationToken);
        });

        // Unregister the event type
        _eventTypeRegistry.UnregisterCustomEventType(id);
    }
}
