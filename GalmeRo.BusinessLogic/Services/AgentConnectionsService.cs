/*
 * Records agent connections and state changes in the master database and asks the hub to
 * disconnect agents. Each async write opens its own transaction through the database factory.
 * Inside it, the Agent is reloaded by Id rather than using the passed-in instance, then changed
 * and committed. SetAgentAction differs: it works on a database the caller supplies and leaves the
 * commit to that caller. Every timestamp comes from the injected date-time provider.
 */
using Microsoft.EntityFrameworkCore;
using GalmeRo.BusinessLogic.Abstractions.Models.AgentConnection;
using Master.Common;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Services.Abstractions;

namespace GalmeRo.BusinessLogic.Services;

public class AgentConnectionsService: IAgentConnectionsService
{
    private readonly IMasterDatabaseFactory _databaseFactory;
    private readonly IAgentHubService _agentHubService;
    private readonly IDateTimeProvider _dateTimeProvider;

    public AgentConnectionsService(IMasterDatabaseFactory databaseFactory, IAgentHubService agentHubService, IAgentLocker agentLocker, IDateTimeProvider dateTimeProvider)
    {
        _databaseFactory = databaseFactory;
        _agentHubService = agentHubService;
        _dateTimeProvider = dateTimeProvider;
    }
    
    public async Task<ConnectionState> ConnectAsync(HubClientIdentifier agentId)
    {
        // Lookup, session change and commit happen in one transaction, and the lambda's
        // ConnectionState becomes the method's result.
        return await _databaseFactory.RunInTransactionAsync(async db =>
        {
            // agentId.Id must be set, because the null-forgiving Value access throws when it is
            // null.
            var agent = await db.GetByIdAsync<Agent>(agentId.Id!.Value);
            // For an unknown agent, an empty ConnectionState is returned and nothing is committed.
            if (agent is null)
                return new ConnectionState();

            var connection = new ConnectionState
            {
                AgentId = agentId.Id,
                AgentName = agent.Name,
                HostId = agent.HostId,
                ClientVersion = agentId.Version?.ToString(),
                IsConnected = true
            };
            
            // An agent marked Reconnecting or still busy keeps its session through Reconnected,
            // and the result is flagged as a reconnection. Any other agent starts a new session.
            if (agent.Action == AgentAction.Reconnecting || agent.IsBusy)
            {
                agent.Reconnected(_dateTimeProvider.Now);
                connection.IsReconnection = true;
            }
            else
            {
                agent.NewSession(_dateTimeProvider.Now);
            }

            await db.CommitAsync();
            return connection;
        });
    }
    
    public async Task DisconnectAllAgentsAsync()
    {
        // Disconnects run one after another through the hub by ClientId. An exception from one
        // disconnect stops the remaining ones.
        var agents = await GetConnectedAgentsAsync();
        foreach (var agent in agents)
        {
            await DisconnectAgent(agent);
        }
    }
    
    public async Task DisconnectAgent(Agent agent) => await _agentHubService.DisconnectAsync(agent.ClientId);
    
    public async Task<List<Agent>> GetConnectedAgentsAsync()
    {
        var connectedAgents = await _databaseFactory.QueryAsync<Agent, List<Agent>>(
            async query => await query.ToListAsync()
        );
            
        return connectedAgents;
    }

    /// <summary>
    /// A null agent is a no-op. Otherwise the agent is reloaded by Id and changed through
    /// SetAgentAction within a fresh transaction.
    /// </summary>
    public async Task SetAgentActionAsync(Agent? agent, AgentAction action)
    {
        if (agent is null)
            return;

        await _databaseFactory.RunInTransactionAsync(async db =>
        {
            var a = await db.GetByIdAsync<Agent>(agent.Id);
            SetAgentAction(db, a, action);
            await db.CommitAsync();
        });
    }

    /// <summary>
    /// This only stamps the action and marks the agent as updated. The caller owns the database and
    /// must commit.
    /// </summary>
    public void SetAgentAction (IMasterDataBase db, Agent agent, AgentAction action)
    {
        agent.SetAction(action, _dateTimeProvider.Now);
        db.Update(agent);
    }
    
    public async Task SetClientVersionAsync(Agent agent, string version)
    {
        await _databaseFactory.RunInTransactionAsync(async db =>
        {
            var a = await db.GetByIdAsync<Agent>(agent.Id);
            a.ClientVersion = version;
            await db.CommitAsync();
        });
    }

    public async Task SetClientInfoAsync(Agent agent, string info)
    {
        await _databaseFactory.RunInTransactionAsync(async db =>
        {
            // Detailed is included because the info is written onto that related entity, not onto
            // the Agent itself.
            var a = await db.GetByIdAsync<Agent>(agent.Id, QueryInclude<Agent>.Define(x => x.Include(p => p.Detailed)));
            a.Detailed.AgentInfo = info;
            await db.CommitAsync();
        });
    }
    
    /// <summary>
    /// isFailed chooses Failed over Reset. GetByIdOrThrowAsync makes this throw when the agent no
    /// longer exists.
    /// </summary>
    public async Task ResetAgentAsync(Agent agent, bool isFailed = false)
    {
        await _databaseFactory.RunInTransactionAsync(async db =>
        {
            var a = await db.GetByIdOrThrowAsync<Agent>(agent.Id);
            if (isFailed)
            {
                a.Failed(_dateTimeProvider.Now);
            }
            else
            {
                a.Reset(_dateTimeProvider.Now);
            }
            db.Update(a);
            await db.CommitAsync();
        });
    }
}
