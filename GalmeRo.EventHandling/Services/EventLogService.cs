using AutoMapper;
using Master.Common;
using GalmeRo.Common.Infrastructure;
using GalmeRo.EventHandling.Abstractions.Enums;
using GalmeRo.EventHandling.Abstractions.Models;
using GalmeRo.EventHandling.Abstractions.Services;
using GalmeRo.EventHandling.Core.Data.Models;

namespace GalmeRo.EventHandling.Services;

/// <summary>
/// Implementation of event log service
/// </summary>
public sealed class EventLogService : IEventLogService
{
  private readonly IMasterDatabaseFactory _databaseFactory;
  private readonly IDateTimeProvider _dateTimeProvider;
  private readonly IMapper _mapper;

  public EventLogService(
    IMasterDatabaseFactory databaseFactory,
    IDateTimeProvider dateTimeProvider,
    IMapper mapper)
  {
    _databaseFactory = databaseFactory;
    _dateTimeProvider = dateTimeProvider;
    _mapper = mapper;
  }

  public async Task<EventLogModelEdit> GetByIdAsync(long id, CancellationToken cancellationToken = default)
  {
    // A missing id is passed to the mapper as null rather than raising an exception here.
    var result = await _databaseFactory.GetByIdAsync<EventLog>(id, cancellationToken: cancellationToken);

    return _mapper.Map<EventLogModelEdit>(result);
  }

  public async Task<EventLogModelEdit> CreateAsync(
        EventLogModelNew eventLog,
        CancellationToken cancellationToken = default)
  {
    var newLog = _mapper.Map<EventLog>(eventLog);
    // The publishers do not set the time, so the log is stamped here.
    newLog.CreatedOn = _dateTimeProvider.Now;

    await _databaseFactory.RunInTransactionAsync(async db =>
    {
      db.Insert(newLog);

      await db.CommitAsync(cancellationToken);
    });

    // The model is mapped from the entity after the commit, so any values set by the insert are
    // included.
    return _mapper.Map<EventLogModelEdit>(newLog);
  }

  public async Task UpdateStatusAsync(
        long id,
        EventStatus status,
        string? error = null,
        CancellationToken cancellationToken = default)
  {
    // The read and the write happen in one transaction. A missing id throws from
    // GetByIdOrThrowAsync.
    await _databaseFactory.RunInTransactionAsync(async db =>
    {
      var log = await db.GetByIdOrThrowAsync<EventLog>(id, cancellationToken: cancellationToken);

      log.Status = status;
      log.Error = error;

      // Only Processed and Failed set ProcessedDate. Other statuses leave any earlier
      // ProcessedDate in place.
      if (status == EventStatus.Processed || status == EventStatus.Failed)
      {
        log.ProcessedDate = _dateTimeProvider.Now;
      }

      db.Update(log);

      await db.CommitAsync(cancellationToken);
    });
  }

  /// <summary>
  /// Only a Failed event can be retried; any other status throws InvalidOperationException. A retry
  /// resets the event to Created and clears both the error and the processed time so it looks
  /// unprocessed.
  /// </summary>
  public async Task RetryAsync(long id, CancellationToken cancellationToken = default)
  {
    await _databaseFactory.RunInTransactionAsync(async db =>
    {
      var log = await db.GetByIdOrThrowAsync<EventLog>(id, cancellationToken: cancellationToken);

      if (log.Status != EventStatus.Failed)
      {
        throw new InvalidOperationException($"EventLog with ID {id} is not in Failed status");
      }

      log.Status = EventStatus.Created;
      log.Error = null;
      log.ProcessedDate = null;

      db.Update(log);

      await db.CommitAsync(cancellationToken);
    });
  }
}
