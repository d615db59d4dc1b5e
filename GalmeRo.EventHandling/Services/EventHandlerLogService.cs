/*
 * Records each handler run as an EventHandlerLog row. CreateAsync maps and inserts the row,
 * UpdateStatusAsync later writes the outcome and timing onto it, and GetByEventLogIdAsync reads
 * all runs for one event. Writes go through RunInTransactionAsync with an explicit commit, while
 * the read before an update happens outside that transaction.
 */
using AutoMapper;
using Master.Common;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using GalmeRo.Common.Infrastructure;
using GalmeRo.EventHandling.Abstractions.Enums;
using GalmeRo.EventHandling.Abstractions.Models;
using GalmeRo.EventHandling.Abstractions.Services;
using GalmeRo.EventHandling.Core.Data.Models;

namespace GalmeRo.EventHandling.Services;

/// <summary>
/// Implementation of event handler log service
/// </summary>
public class EventHandlerLogService : IEventHandlerLogService
{
  private readonly IMasterDatabaseFactory _databaseFactory;
  private readonly ILogger<EventHandlerLogService> _logger;
  private readonly IMapper _mapper;
  private readonly IDateTimeProvider _dateTimeProvider;

  public EventHandlerLogService(
    IMasterDatabaseFactory databaseFactory,
    ILogger<EventHandlerLogService> logger,
    IDateTimeProvider dateTimeProvider,
    IMapper mapper)
  {
    _databaseFactory = databaseFactory;
    _logger = logger;
    _dateTimeProvider = dateTimeProvider;
    _mapper = mapper;
  }

  /// <summary>
  /// The id returned by Insert is used only in the debug log. The returned model is mapped from the
  /// inserted entity instance.
  /// </summary>
  public async Task<EventHandlerLogModelEdit> CreateAsync(
        EventHandlerLogModelNew log,
        CancellationToken cancellationToken = default)
  {
    var newLog = _mapper.Map<EventHandlerLog>(log);

    var result = await _databaseFactory.RunInTransactionAsync(async db =>
    {
      var newLogId = db.Insert(newLog);

      await db.CommitAsync();

      return newLogId;
    });

    _logger.LogDebug(
        "Created EventHandlerLog {Id} for EventLog {EventLogId}, Subscription {SubscriptionId}",
        result,
        log.EventLogId,
        log.EventSubscriptionId);

    return _mapper.Map<EventHandlerLogModelEdit>(newLog);
  }

  /// <summary>
  /// A missing id only logs a warning and returns, so the caller gets no error. Error and Result
  /// are overwritten on every call, so passing null clears any earlier values.
  /// </summary>
  public async Task UpdateStatusAsync(
        long id,
        HandlerExecutionStatus status,
        string? error = null,
        string? result = null,
        CancellationToken cancellationToken = default)
  {
    var log = await _databaseFactory.GetByIdAsync<EventHandlerLog>(id, cancellationToken: cancellationToken);
    if (log == null)
    {
      _logger.LogWarning("EventHandlerLog {Id} not found for status update", id);
      return;
    }

    log.Status = status;
    log.Error = error;
    log.Result = result;

    // Only Success and Failed end a run, and other statuses leave CompletedDate and ExecutionTime
    // unchanged. For example, a run started at 10:00:00 and completed at 10:00:05 gets an
    // ExecutionTime of 5 seconds.
    if (status == HandlerExecutionStatus.Success || status == HandlerExecutionStatus.Failed)
    {
      log.CompletedDate = _dateTimeProvider.Now;
      // A default StartedDate means no start was recorded. Subtracting it would give a span of
      // centuries, so ExecutionTime is left unchanged.
      if (log.StartedDate != default)
      {
        log.ExecutionTime = log.CompletedDate.Value - log.StartedDate;
      }
    }

    await _databaseFactory.RunInTransactionAsync(async db =>
    {
      db.Update(log);

      await db.CommitAsync();
    });

    _logger.LogDebug("Updated EventHandlerLog {Id} status to {Status}", id, status);
  }

  /// <summary>
  /// Runs come back oldest first by StartedDate, and each row loads its subscription so the mapped
  /// models can carry its data.
  /// </summary>
  public async Task<List<EventHandlerLogModelEdit>> GetByEventLogIdAsync(
          long eventLogId,
          CancellationToken cancellationToken = default)
  {
    var logs = await _databaseFactory.QueryAsync<EventHandlerLog>(
          async query => await query
              .Where(x => x.EventLogId == eventLogId)
              .OrderBy(x => x.StartedDate)
              .ToListAsync(cancellationToken),
              QueryInclude<EventHandlerLog>.Define(q => q.Include(x => x.EventSubscription)));


    return _mapper.Map<List<EventHandlerLogModelEdit>>(logs);
  }
}
