/*
 * Polls every ten seconds for a pending task-history cleanup process and runs each one it finds.
 * When no process is returned, the loop ends and the service stops polling. Each process is marked
 * in progress, cleaned using the log count from its JSON settings, audited, and finally marked
 * completed or cancelled.
 */
using Microsoft.Extensions.Logging;
using GalmeRo.BusinessLogic.Abstractions.Models.Audit;
using GalmeRo.BusinessLogic.Abstractions.Models.Cleaner;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Services.Abstractions;
using System.Text.Json;
using BackgroundProcessState = GalmeRo.Common.Models.Enums.BackgroundProcessState;

namespace GalmeRo.BusinessLogic.Services;

public class CleanerHostedService : ICleanerHostedService
{
    private readonly ILogger<CleanerHostedService> _logger;
    private readonly IBackgroundProcessService _backgroundProcessService;
    private readonly IWorkItemLogCleanerService _taskHistoryCleanerService;
    private readonly IAuditService _auditService;

    public CleanerHostedService(
        ILogger<CleanerHostedService> logger,
        IBackgroundProcessService backgroundProcessService,
        IWorkItemLogCleanerService taskHistoryCleanerService,
        IAuditService auditService
    )
    {
        _logger = logger;
        _backgroundProcessService = backgroundProcessService;
        _taskHistoryCleanerService = taskHistoryCleanerService;
        _auditService = auditService;
    }

    private const int DelaySeconds = 10;

    public async Task ExecuteAsync(CancellationToken stoppingToken = default)
    {
        using var timer = new PeriodicTimer(TimeSpan.FromSeconds(DelaySeconds));

        try
        {
            while (await timer.WaitForNextTickAsync(stoppingToken))
            {
                // A null result ends ExecuteAsync entirely, so later processes are not picked up
                // by this run.
                var process = await _backgroundProcessService.GetNewProcessAsync(BackgroundAction.TaskHistoryClean);
                if (process == null)
                {
                    timer.Dispose();
                    break;
                }

                await ExecuteProcessAsync(process);
            }
        }
        catch (OperationCanceledException)
        {
            _logger.LogError("CleanerHostedService is stopping.");
        }
    }

    private async Task ExecuteProcessAsync(BackgroundProcess process)
    {
        // The process is marked in progress before any work, and the finally block always writes
        // the final state.
        var state = BackgroundProcessState.InProgress;

        await _backgroundProcessService.ChangeProcessStateAsync(process, state);

        try
        {
            // If the settings JSON is the literal null, the result is null and reading LogsCount
            // throws, which cancels the process.
            var settings = JsonSerializer.Deserialize<CleanerSettings>(process.Settings)!;

            await _taskHistoryCleanerService.CleanAsync(settings.LogsCount);

            // The state is set before the audit write, but an audit failure still lands in the
            // catch and turns it to Cancelled.
            state = BackgroundProcessState.Completed;

            await _auditService.AddAuditRecord(new AuditRecord(process.User, LoggableAction.Delete, "TaskHistoryLogs", "Logs have been deleted"));
        }
        catch (Exception e)
        {
            _logger.LogError(e.ToString());
            state = BackgroundProcessState.Cancelled;
        }
        finally
        {
            await _backgroundProcessService.ChangeProcessStateAsync(process, state);
        }
    }
}
