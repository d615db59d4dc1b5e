/*
 * Records the lifecycle of a workflow instance in the database. A start adds a history row and
 * marks the instance in progress on its schema; an end or an error closes that row and copies the
 * final status onto the schema. Each method does its work inside one transaction from the database
 * factory and commits as its last step, so the history row and the schema status are written
 * together. End and error look up the history row by instance id, so they expect a row created by
 * an earlier start for that instance.
 */
using Microsoft.Extensions.Configuration;
using System;
using System.Reactive;
using System.Threading.Tasks;

using Master.Common;
using GalmeRo.Common.Common;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Workflows.Core.Constants;
using GalmeRo.Workflows.Core.Data.Models;
using GalmeRo.Workflows.Core.Exceptions;
using GalmeRo.Workflows.Contracts.Models;
using GalmeRo.Workflows.Core.Workflows;
using GalmeRo.Workflows.Core.Models.History;
using GalmeRo.Workflows.Core.Models.Logs;
using GalmeRo.Workflows.Core.Models.State;

namespace GalmeRo.Workflows.Services;

///<inheritdoc cref="IWorkflowChronicler"/>
internal class WorkflowChronicler : IWorkflowChronicler
{
    private readonly IMasterDatabaseFactory _databaseFactory;
    private readonly IDateTimeProvider _dateTimeProvider;

    public WorkflowChronicler(IMasterDatabaseFactory databaseFactory, IDateTimeProvider dateTimeProvider)
    {
        _databaseFactory = databaseFactory;
        _dateTimeProvider = dateTimeProvider;
    }

    ///<inheritdoc/>
    public async Task LogWorkflowStartAsync(WorkflowHistoryModelStart model)
    {
        await _databaseFactory.RunInTransactionAsync(async database =>
        {
            // The schema is looked up before anything else, so the history row is inserted only
            // after this lookup has returned.
            var schema = await database.FindOrThrowAsync<WorkflowSchema>(x => x.Id == model.SchemaId);
            schema.SetLastStatus(model.InstanceId, WorkflowStatuses.InProgress, _dateTimeProvider.Now);

            // Now is read again here rather than reused, so the schema's status time and the
            // history start time can differ slightly.
            var history = new WorkflowHistory(_dateTimeProvider.Now, model);

            database.Insert(history);

            await database.CommitAsync();
        }, new SystemMasterUser());
    }

    ///<inheritdoc/>
    public async Task LogWorkflowEndAsync(Guid workflowInstanceId, WorkflowStatuses status, string comment)
    {
        await _databaseFactory.RunInTransactionAsync(async database =>
        {
            // The row is matched on instance id alone, which relies on LogWorkflowStartAsync
            // having created one history row per instance.
            var history = await database.FindOrThrowAsync<WorkflowHistory>(x => x.WorkflowInstanceId == workflowInstanceId);
            history.SetWorkflowEnd(_dateTimeProvider.Now, status, comment);

            // The schema id comes from the history row, so callers need only the instance id.
            var schema = await database.FindOrThrowAsync<WorkflowSchema>(x => x.Id == history.WorkflowSchemaId);
            schema.SetLastStatus(workflowInstanceId, status, endTime: _dateTimeProvider.Now);

            await database.CommitAsync();
        }, new SystemMasterUser());
    }

    ///<inheritdoc/>
    public async Task LogWorkflowErrorAsync(Guid workflowInstanceId, string message)
    {
        await _databaseFactory.RunInTransactionAsync(async database =>
        {
            var history = await database.FindOrThrowAsync<WorkflowHistory>(x => x.WorkflowInstanceId == workflowInstanceId);
            history.SetWorkflowError(_dateTimeProvider.Now, message);

            var schema = await database.FindOrThrowAsync<WorkflowSchema>(x => x.Id == history.WorkflowSchemaId);
            // The schema always gets Failed on this path, whatever status the workflow had before.
            schema.SetLastStatus(workflowInstanceId, WorkflowStatuses.Failed, endTime: _dateTimeProvider.Now);

            await database.CommitAsync();
        });
    }
}
