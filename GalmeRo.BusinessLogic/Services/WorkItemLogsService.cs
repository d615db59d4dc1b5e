/*
 * Writes log entries against an agent's current work item, either one at a time or in batches.
 * Each path first calls GetLogDetailsAsync to load the work item's definition, project and agent
 * names, and passes them to each WorkItemLog constructor. Inserts run inside transactions from the
 * master database factory. The overload that takes an existing db only inserts, and its caller
 * commits. Methods that start from an agent throw when the agent is missing or has no current work
 * item.
 */
using Microsoft.EntityFrameworkCore;
using GalmeRo.BusinessLogic.Abstractions.Models.Logs;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Common;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.WorkItemLogModels;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace GalmeRo.BusinessLogic.Services
{
    public class WorkItemLogsService : IWorkItemLogsService
    {
        private readonly IMasterDatabaseFactory _masterDatabaseFactory;

        public WorkItemLogsService(IMasterDatabaseFactory masterDatabaseFactory)
        {
            _masterDatabaseFactory = masterDatabaseFactory;
        }

        /// <summary>
        /// Takes raw strings, so the level must name a LogLevel member exactly, because Enum.Parse
        /// is case-sensitive and throws on unknown names.
        /// </summary>
        public async Task WriteLog(long agentId, string logDate, string logLevel, string logMessage)
        {
            await _masterDatabaseFactory.RunInTransactionAsync(async (db) =>
            {
                // The agent is read through the factory rather than through the transaction's db.
                var agent = await _masterDatabaseFactory.GetByIdAsync<Agent>(agentId);
                if (agent == null)
                {
                    throw new Exception($"WriteLog -> Running work not found. AgentID: {agentId}");
                }
                else if (!agent.CurrentWorkItemId.HasValue)
                {
                    throw new Exception($"WriteLog -> Running current work not found. AgentID: {agentId}");
                }

                // A date parsed without an offset counts as local time before it is converted to
                // UTC. A null message is stored as an empty string.
                var log = new WorkItemLog(await GetLogDetailsAsync(agent.CurrentWorkItemId.Value))
                {
                    Level = (Common.Models.LogLevel)Enum.Parse(typeof(Common.Models.LogLevel), logLevel),
                    Time = DateTime.Parse(logDate).ToUniversalTime(),
                    Message = logMessage ?? string.Empty,
                    WorkItemId = agent.CurrentWorkItemId.Value,
                };

                db.Insert(log);
                await db.CommitAsync();
            });
        }

        public async Task WriteLogsAsync(LogsBatchModel logsBatch)
        {
            // The agent is checked only once for the whole batch, and the log details are fetched
            // once and shared by every entry.
            var agent = await _masterDatabaseFactory.GetByIdAsync<Agent>(logsBatch.AgentId);
            if (agent == null)
            {
                throw new Exception($"WriteLog batch -> Running work not found. AgentID: {logsBatch.AgentId}");
            }
            else if (!agent.CurrentWorkItemId.HasValue)
            {
                throw new Exception($"WriteLog batch -> Running current work not found. AgentID: {logsBatch.AgentId}");
            }

            var logDetails = await GetLogDetailsAsync(agent.CurrentWorkItemId.Value);

            // Each chunk of up to 500 messages gets its own transaction and commit. For example,
            // 1200 messages become chunks of 500, 500 and 200, with three commits, so chunks
            // committed before a failure stay stored. Times are stored as given, with no UTC
            // conversion.
            foreach (var messagesChunk in logsBatch.LogMessages.Chunk(500))
            {
                await _masterDatabaseFactory.RunInTransactionAsync(async (db) =>
                {
                    var logsToInsert = messagesChunk
                        .Select(x => new WorkItemLog(logDetails)
                        {
                            Level = x.Level,
                            Time = x.Date,
                            Message = x.Message ?? string.Empty,
                            WorkItemId = agent.CurrentWorkItemId.Value,
                        })
                        .ToList();

                    db.InsertRange(logsToInsert);
                    await db.CommitAsync();
                });
            }
        }

        /// <summary>
        /// Only adds the entry to the caller's db and never commits, so the caller must call
        /// CommitAsync. The message text is copied as is.
        /// </summary>
        public async Task WriteLogsAsync(Common.Infrastructure.IMasterDataBase db, LogModel logModel)
        {
            var logDetails = await this.GetLogDetailsAsync(logModel.WorkItemId);
            var log = new WorkItemLog(logDetails)
            {
                Level = logModel.Message.Level,
                Time = logModel.Message.Date,
                Message = logModel.Message.Message,
                WorkItemId = logModel.WorkItemId,
            };

            db.Insert(log);
        }

        /// <summary>
        /// Wraps the db-taking overload in a new transaction and commits, so the single entry is
        /// stored on its own.
        /// </summary>
        public async Task WriteLogsAsync(LogModel logModel)
        {
            await _masterDatabaseFactory.RunInTransactionAsync(async (db) =>
            {
                await WriteLogsAsync(db, logModel);
                await db.CommitAsync();
            });
        }

        /// <summary>
        /// When the work item has no agent, the projection falls back to AgentId 0 and an empty
        /// AgentName. SingleOrDefaultAsync returns the default when no work item has this id.
        /// </summary>
        private async Task<WorkItemLogDetails> GetLogDetailsAsync(long workItemId)
        {
            return await _masterDatabaseFactory.QuerySingleAsync<Common.Models.Entities.WorkItem, WorkItemLogDetails>(
                q => q
                    .Where(p => p.Id == workItemId)
                    .Select(p => new WorkItemLogDetails()
                    {
                        WorkDefinitionId = p.WorkDefinitionId,
                        WorkDefinitionName = p.WorkDefinition.Name,
                        ProjectId = p.WorkDefinition.ProjectId,
                        ProjectName = p.WorkDefinition.Project.Name,
                        AgentId = p.AgentId ?? 0,
                        AgentName = p.Agent == null
                            ? string.Empty
                            : p.Agent.Name,
                    })
                    .SingleOrDefaultAsync(),
                include: QueryInclude<Common.Models.Entities.WorkItem>.Define(x => x
                    .Include(p => p.WorkDefinition)
                    .ThenInclude(p => p.Project)
                    .Include(p => p.Agent)
                ),

                // Used in batch log insert, since unauthenticated.
                customUser: SystemMasterUser.Create()
            );
        }
    }
}
