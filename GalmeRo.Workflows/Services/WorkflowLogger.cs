/*
 * Records the start, end and error of single activities within a workflow instance as WorkflowLog
 * rows, each call in its own transaction. A start inserts a row for the instance and activity pair
 * unless one already exists. End and error fetch the newest row for that pair by start time and
 * update it. Both throw ItemNotFoundException when no row matches, so they expect a start to have
 * been logged first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;

using Master.Common;
using GalmeRo.Common.Infrastructure.Exceptions;
using GalmeRo.Common.Infrastructure;

using GalmeRo.Workflows.Core.Data.Models;
using GalmeRo.Workflows.Contracts.Models.Parameters;
using GalmeRo.Workflows.Core.Workflows;
using GalmeRo.Workflows.Core.Models.Logs;

namespace GalmeRo.Workflows.Services;

///<inheritdoc cref="IWorkflowLogger"/>
internal class WorkflowLogger : IWorkflowLogger
{
    private readonly IMasterDatabaseFactory _databaseFactory;
    private readonly IDateTimeProvider _dateTimeProvider;

    public WorkflowLogger(IMasterDatabaseFactory databaseFactory, IDateTimeProvider dateTimeProvider)
    {
        _databaseFactory = databaseFactory;
        _dateTimeProvider = dateTimeProvider;
    }

    ///<inheritdoc/>
    public async Task LogActivityStartAsync(WorkflowLogModelStart model)
    {
        await _databaseFactory.RunInTransactionAsync(async database =>
        {
            var log = new WorkflowLog(model, _dateTimeProvider.Now);

            // If any log already exists for this instance and activity, the method returns without
            // inserting or committing. A repeated start call therefore leaves the first row and
            // its start time in place.
            if (await database.AnyAsync<WorkflowLog>(l => l.WorkflowInstanceId == log.WorkflowInstanceId &&
                                                          l.ActivityId == log.ActivityId))
            {
                return;
            }

            database.Insert(log);
            await database.CommitAsync();
        });
    }

    ///<inheritdoc/>
    public async Task LogActivityEndAsync(Guid activityId, Guid instanceId, List<ActivityResult> result,
        string comment, bool ignoreEndDate = false)
    {
        await _databaseFactory.RunInTransactionAsync(async database =>
        {
            // Rows are ordered newest first by StartTime, so if several rows match, the latest one
            // is ended.
            var log = await database.FindAll<WorkflowLog>(x => x.ActivityId == activityId &&
                                                               x.WorkflowInstanceId == instanceId)
                          .OrderByDescending(x => x.StartTime).FirstOrDefaultAsync()
                      ?? throw new ItemNotFoundException();

            // An activity that already has an end time keeps its first end. The method returns
            // without committing, so a repeated end call changes nothing.
            if (log.EndTime != null)
            {
                // activity already ended
                return;
            }

            log.SetActivityEnd(_dateTimeProvider.Now, result, comment);

            await database.CommitAsync();
        });
    }

    ///<inheritdoc/>
    public async Task LogActivityErrorAsync(Guid activityId, Guid instanceId, string message)
    {
        await _databaseFactory.RunInTransactionAsync(async database =>
        {
            var log = await database.FindAll<WorkflowLog>(x => x.ActivityId == activityId &&
                                                               x.WorkflowInstanceId == instanceId)
                          .OrderByDescending(x => x.StartTime).FirstOrDefaultAsync() ??
                      throw new ItemNotFoundException();

            // There is no end-time check here, so an error can be recorded on an activity that has
            // already ended.
            log.SetActivityError(_dateTimeProvider.Now, message);

            await database.CommitAsync();
        });
    }
}
