/*
 * Stores background process records in the master database and moves them between states.
 * AddProcessAsync inserts a record, and GetNewProcessAsync and GetProcessesAsync find work for an
 * action by state. ChangeProcessStateAsync moves a record into progress or a finished state and
 * stamps the matching time. CheckStatesAsync runs its state query while holding a master lock.
 */
using Microsoft.EntityFrameworkCore;
using GalmeRo.BusinessLogic.Abstractions.Models.Audit;
using GalmeRo.BusinessLogic.Abstractions.PollingLocks;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Infrastructure.CustomQueries;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Services.Abstractions;
using GalmeRo.Infrastructure.MasterLockLib.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GalmeRo.BusinessLogic.Services;

public class BackgroundProcessService : IBackgroundProcessService
{
    private readonly IMasterDatabaseFactory _databaseFactory;
    private readonly IMasterLockProvider _masterLockProvider;

    public BackgroundProcessService(IMasterDatabaseFactory databaseFactory, IMasterLockProvider masterLockProvider)
    {
        _databaseFactory = databaseFactory;
        _masterLockProvider = masterLockProvider;
    }

    public async Task<BackgroundProcess> AddProcessAsync(BackgroundAction action, string settings, string user = "", BackgroundProcessState state = BackgroundProcessState.New)
    {
        return await _databaseFactory.RunInTransactionAsync(async db =>
        {
            var newProcess = new BackgroundProcess
            {
                Action = action,
                User = user,
                CreateTime = DateTime.UtcNow,
                Settings = settings,
                State = state,
            };
            // CreateTime is set in UTC, and the record is returned after CommitAsync, so the
            // caller gets the same instance that was inserted.
            db.Insert(newProcess);
            await db.CommitAsync();

            return newProcess;
        });
    }

    public async Task<bool> CheckStatesAsync(BackgroundAction action, params BackgroundProcessState[] states)
    {
        using IMasterLockHandle masterLockHandle = _masterLockProvider.CreateLock(BackgroundProcessServicePollingLock.Instance).Lock();
        List<BackgroundProcess> processes = await GetProcessesAsync(action, states);
        // With an empty states array no process can match, so the result is false.
        return processes.Any();
    }

    public async Task<BackgroundProcess?> GetNewProcessAsync(BackgroundAction action)
    {
        return await _databaseFactory.RunCustomQueryAsync<BackgroundProcess, BackgroundProcess?>(async db =>
        {
            // A New process is preferred. Only when none exists is a Completed one marked
            // IsRepeatable returned, so it can be picked up again. Neither query orders its rows,
            // so which of several matches comes back is left to the database.
            var processData = await db.Query().FirstOrDefaultAsync(p => p.Action == action && p.State == BackgroundProcessState.New);
            if (processData is null)
            {
                processData = await db.Query().FirstOrDefaultAsync(p => p.Action == action && p.IsRepeatable && p.State == BackgroundProcessState.Completed);
            }
            return processData;
        });
    }

    public async Task<List<BackgroundProcess>> GetProcessesAsync(BackgroundAction action, params BackgroundProcessState[] states)
    {
        return await _databaseFactory.QueryAsync<BackgroundProcess, List<BackgroundProcess>>(q => q.Where(p => p.Action == action && states.Contains(p.State)).ToListAsync());
    }

    public async Task ChangeProcessStateAsync(BackgroundProcess process, BackgroundProcessState newState)
    {
        await _databaseFactory.RunInTransactionAsync(async db =>
        {
            // The row is reloaded by Id and that copy is changed; the passed process object is
            // left as it was.
            var dbProcess = await db.GetByIdAsync<BackgroundProcess>(process.Id);

            switch (newState)
            {
                // Entering InProgress stamps StartTime, while each of the three terminal states
                // stamps EndTime.
                case BackgroundProcessState.InProgress:
                    dbProcess.StartTime = DateTime.UtcNow;
                    dbProcess.State = newState;
                    break;
                case BackgroundProcessState.Completed:
                case BackgroundProcessState.Failed:
                case BackgroundProcessState.Cancelled:
                    dbProcess.EndTime = DateTime.UtcNow;
                    dbProcess.State = newState;
                    break;
                default:
                    // Any other target, such as New, throws before Update and CommitAsync run, so
                    // this call writes nothing.
                    throw new ArgumentOutOfRangeException(nameof(newState));
            }
            db.Update(dbProcess);
            await db.CommitAsync();
        });
    }
}
