/*
 * Integration tests that drive the master application's services, SignalR hubs and background jobs
 * end to end against one shared fixture app and database. Helpers create hosts, agent groups,
 * agents, work definitions and work items through the services or the database factory. The test
 * then plays the remote side: it opens hub connections as an agent or a host and registers the
 * callbacks the server invokes. Because the database is shared across the collection, each test
 * prefixes its names ("j7-", "J20") and filters or checks containment rather than exact totals. An
 * agent is awaited until it shows as connected before anything is sent to it.
 */
using EVVIVIO.RPA.Contracts.SignalR.Constant;
using EVVIVIO.RPA.Contracts.SignalR.Model;
using GalmeRo.BusinessLogic.Abstractions.Models.Agent;
using GalmeRo.BusinessLogic.Abstractions.Models.Host;
using GalmeRo.BusinessLogic.Abstractions.Models.Work;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Exceptions;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Filters.Models.Paging;
using GalmeRo.Common.Common;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.Common.Services.Abstractions;
using GalmeRo.BusinessLogic.QuartzJobs.BackgroundJobs;
using GalmeRo.BusinessLogic.QuartzJobs.TasksJobs;
using GalmeRo.BusinessLogic.Abstractions.Models.CompetitiveLicenses;
using GalmeRo.BusinessLogic.Abstractions.Models.MasterLicenses;
using GalmeRo.BusinessLogic.Abstractions.Models.RobotLicenses;
using GalmeRo.BusinessLogic.Abstractions.Services.License;
using GalmeRo.Common.Exceptions;
using EVVIVIO.Utilities.QLicenseCore;
using Microsoft.AspNetCore.SignalR.Client;
using Quartz;
using GalmeRo.BusinessLogic.Abstractions.Models.Logs;
using Microsoft.EntityFrameworkCore;
using LogLevel = GalmeRo.Common.Models.LogLevel;
using Microsoft.Extensions.DependencyInjection;

namespace GalmeRo.Tests;

/// <summary>
/// All tests in the collection share one MasterFixture, so rows written by one test stay visible to
/// the others.
/// </summary>
[Collection(nameof(MasterCollection))]
public class AgentJobsTests(MasterFixture master)
{
    /// <summary>
    /// A single static user is passed as customUser to every factory call in these tests.
    /// </summary>
    private static readonly SystemMasterUser SystemUser = SystemMasterUser.Create();

    /// <summary>
    /// A host with an agent group holding two agents, made through the services the UI calls.
    /// </summary>
    private async Task<(long HostId, AgentGroup Group, long[] AgentIds)> CreateAgentsAsync(IServiceProvider provider, string name)
    {
        // A fresh Guid key per call keeps the hosts distinct. The "!.Value" throws if CreateAsync
        // returns no id. AgentsLimit 2 matches the two agents below, and J7 expects the limit 2
        // back in a host title event.
        var hostId = (await provider.GetRequiredService<IHostListService>().CreateAsync(
            new HostModelNew { Name = name + "-host", Key = Guid.NewGuid(), Description = "", AgentsLimit = 2 }))!.Value;
        // The group is created first so that both agents can be bound to it through AgentGroupIds.
        var group = await provider.GetRequiredService<IAgentGroupsService>().CreateAsync(new AgentGroup { Name = name + "-group" });
        var agents = provider.GetRequiredService<IAgentListService>();
        // Index 0 and index 1 hold the two agents, and the tests give them different roles, such
        // as connected and offline.
        var ids = new long[2];
        // ScreenWidth is 800 + i, so agent 0 gets 800 and agent 1 gets 801. J7 tells them apart by
        // the 801.
        for (var i = 0; i < 2; i++)
            ids[i] = (await agents.CreateAsync(new AgentModelNew
            {
                Name = $"{name}-agent{i}", Key = Guid.NewGuid(), HostId = hostId, AgentGroupIds = [group.Id], ScreenWidth = 800 + i
            }))!.Value;
        // Returns the group object rather than only its id, because callers need group.Id and pass
        // the group on.
        return (hostId, group, ids);
    }

    /// <summary>
    /// The test plays the agent: it signs in to /agentHub with the token IIdentityService issues.
    /// </summary>
    private async Task<HubConnection> ConnectAgentAsync(IServiceProvider provider, long agentId, Action<HubConnection> handlers)
    {
        // Builds a token from the agent's own claims, so the hub sees the caller as that agent.
        // GetAgentIdentity is expected to return non-null for a live agent.
        var identity = provider.GetRequiredService<IIdentityService>();
        // The agent is read fresh by id, so its identity reflects its current stored state.
        var token = identity.BuildTokenByClaims(identity.GetAgentIdentity(await provider.GetRequiredService<IAgentsService>().GetAgentByIdAsync(agentId))!);
        // Agent connections always go to "/agentHub". Hosts and watchers call ConnectAsync
        // directly with their own path.
        return await ConnectAsync("/agentHub", token, handlers);
    }

    /// <summary>
    /// Shared connector for every hub: the URL, token and handlers vary, while the client header is
    /// fixed.
    /// </summary>
    private async Task<HubConnection> ConnectAsync(string path, string token, Action<HubConnection> handlers)
    {
        // The URL is the fixture app's first listening address with the hub path appended.
        var connection = new HubConnectionBuilder()
            .WithUrl(master.App.Urls.First() + path, o =>
            {
                // The same token is returned whenever the client asks for one, including on
                // reconnect attempts.
                o.AccessTokenProvider = () => Task.FromResult<string?>(token);
                // J7 and J8 expect the server to report the version "2.5.1" for agents and hosts
                // that connect with this header. Changing it changes those assertions.
                o.Headers["X-Client"] = "agent/2.5.1";
            })
            .Build();
        // Handlers are registered before StartAsync, so no server call can arrive before its
        // callback exists.
        handlers(connection);
        await connection.StartAsync();
        // The caller owns the returned connection and disposes or stops it.
        return connection;
    }

    /// <summary>
    /// Polls the stored agent until the condition holds. There are at most 100 reads 100 ms apart,
    /// so about 10 seconds, and then it throws a TimeoutException.
    /// </summary>
    private static async Task<Agent> WaitForAgentAsync(IServiceProvider provider, long agentId, Func<Agent, bool> condition)
    {
        for (var i = 0; i < 100; i++)
        {
            // Detailed is included on every read so that conditions can test Detailed.AgentInfo. A
            // new read each time picks up changes the hub made.
            var agent = await provider.GetRequiredService<IMasterDatabaseFactory>().GetByIdAsync<Agent>(agentId,
                QueryInclude<Agent>.Define(q => q.Include(a => a.Detailed)), SystemUser);
            // The condition receives the agent with "!", so the agent id must exist.
            if (condition(agent!)) return agent!;
            await Task.Delay(100);
        }
        throw new TimeoutException("agent " + agentId + " never reached the expected state");
    }

    /// <summary>
    /// Covers the agent lifecycle: creation, hub connection, status events, diagnostics, refused
    /// and accepted deletion, listing and editing.
    /// </summary>
    [Fact]
    public async Task J7_an_agent_connects_through_the_hub_answers_diagnostics_and_is_deleted_only_when_disconnected()
    {
        using var scope = master.Services.CreateScope();
        var provider = scope.ServiceProvider;
        var (hostId, group, agentIds) = await CreateAgentsAsync(provider, "j7");
        var agents = provider.GetRequiredService<IAgentListService>();

        // group.Id + 1000 refers to a group the test expects not to exist. The agent also has no
        // HostId, and creation must fail with RelatedEntityNotExistsException.
        await Assert.ThrowsAsync<RelatedEntityNotExistsException>(() => agents.CreateAsync(
            new AgentModelNew { Name = "j7-orphan", Key = Guid.NewGuid(), AgentGroupIds = [group.Id + 1000] }));
        // Both new agents must be bound to the group, and no other agent may be.
        Assert.Equal(agentIds.ToHashSet(), (await provider.GetRequiredService<IAgentGroupsService>().GetBindedAgentsAsync(group.Id)).Keys.ToHashSet());
        // The facade list spans every agent in the shared database, so only containment of these
        // two ids is checked.
        Assert.Superset(agentIds.ToHashSet(), (await provider.GetRequiredService<IAgentFacadeListService>().ListAsync(new AgentFacadeListFilter(), [], 0, 1000)).Items.Select(a => a.Id).ToHashSet());

        // The users' live view listens on the data event hub.
        var statuses = new System.Collections.Concurrent.ConcurrentQueue<(long Agent, bool Connected, string? Version)>();
        // Records host-title updates pushed to the watcher: agent id, host name, connected count
        // and limit.
        var titles = new System.Collections.Concurrent.ConcurrentQueue<(long Agent, string Host, int Connected, int? Limit)>();
        var identity = provider.GetRequiredService<IIdentityService>();
        // The watcher connects to "/dataevents" with agent 1's token, so agent 1 is used only as
        // an identity here and never joins the agent hub.
        await using var watcher = await ConnectAsync("/dataevents",
            identity.BuildTokenByClaims(identity.GetAgentIdentity(await provider.GetRequiredService<IAgentsService>().GetAgentByIdAsync(agentIds[1]))!), c =>
            {
                // The second string argument of the status event is ignored; only the id, the
                // connected flag and the version are kept.
                c.On<long, string, bool, string?>("AgentStatusUpdateAsync", (id, _, on, version) => statuses.Enqueue((id, on, version)));
                c.On<long, string, int, int?>("UpdateHostAgentTitle", (id, host, count, limit) => titles.Enqueue((id, host, count, limit)));
            });

        // Completed when the server tells the agent to disconnect; awaited after DisconnectAgent
        // is requested.
        var disconnected = new TaskCompletionSource();
        await using var hub = await ConnectAgentAsync(provider, agentIds[0], c =>
        {
            // The callback returns a value to the server. Its text is exactly what
            // RequestAgentDiagnosticData is expected to return, for example "3 processes, 4 logs"
            // for 3 and 4.
            c.On<int, int, string>("RequestDiagnosticDataAsync", (processes, logs) => $"{processes} processes, {logs} logs");
            c.On("GetStateAsync", () => new StateModel(LifeState.Idle, null));
            c.On("DisconnectAsync", () => disconnected.TrySetResult());
        });
        // The wait includes AgentInfo, not only the Connected state, so the assertions below see
        // the details the connection fills in.
        var connected = await WaitForAgentAsync(provider, agentIds[0], a => a.State == AgentState.Connected && a.Detailed.AgentInfo != null);
        Assert.Equal("2.5.1", connected.ClientVersion);
        Assert.StartsWith("IP: ", connected.Detailed.AgentInfo);
        // Agent 1 stays in state None even though its token is in use on the data events hub.
        Assert.Equal(AgentState.None, (await provider.GetRequiredService<IAgentsService>().GetAgentByIdAsync(agentIds[1])).State);

        var diagnostics = provider.GetRequiredService<IAgentDiagnosticsService>();
        Assert.Equal("3 processes, 4 logs", await diagnostics.RequestAgentDiagnosticData(agentIds[0], 3, 4));
        // A diagnostics request to an agent that is not connected yields null rather than an
        // exception.
        Assert.Null(await diagnostics.RequestAgentDiagnosticData(agentIds[1], 3, 4));
        Assert.Equal(LifeState.Idle, (await diagnostics.GetAgentStateAsync(connected))!.State);
        // This goes the other way: the client invokes the server's GetStateAsync and expects Idle
        // back.
        Assert.Equal(LifeState.Idle, (await hub.InvokeAsync<StateModel>("GetStateAsync")).State);

        // A connected agent cannot be deleted; the service refuses with AgentIsInUseException.
        await Assert.ThrowsAsync<AgentIsInUseException>(() => agents.DeleteByIdAsync(agentIds[0]));
        // The server-side disconnect must reach the client's DisconnectAsync handler within 10
        // seconds. Otherwise WaitAsync throws.
        await provider.GetRequiredService<IAgentConnectionsService>().DisconnectAgent(connected);
        await disconnected.Task.WaitAsync(TimeSpan.FromSeconds(10));
        // The client stops its own side too, and the stored state must then fall back to None.
        await hub.StopAsync();
        await WaitForAgentAsync(provider, agentIds[0], a => a.State == AgentState.None);
        // Status events arrive asynchronously, so this waits up to 5 seconds, 50 tries of 100 ms,
        // for two of them.
        for (var i = 0; i < 50 && statuses.Count < 2; i++) await Task.Delay(100);
        // The order matters: first connected with version "2.5.1", then disconnected with a null
        // version.
        Assert.Equal([(agentIds[0], true, "2.5.1"), (agentIds[0], false, null)], statuses);
        // Expects a title update for agent 1 that names the host, counts one connected agent and
        // carries the limit 2 set at creation.
        Assert.Contains((agentIds[1], "j7-host", 1, (int?)2), titles);

        // Once it is disconnected, deletion of the same agent goes through.
        await agents.DeleteByIdAsync(agentIds[0]);
        var deleted = await provider.GetRequiredService<IAgentsService>().GetAgentByIdAsync(agentIds[0]);
        // The deleted agent stays readable under a new name, "Deleted_" plus its old name plus "_"
        // plus its id. For id 42 that gives "Deleted_j7-agent0_42".
        Assert.Equal($"Deleted_j7-agent0_{agentIds[0]}", deleted.Name);
        // A deleted agent no longer gets an identity, so it cannot obtain a token.
        Assert.Null(provider.GetRequiredService<IIdentityService>().GetAgentIdentity(deleted));
        // The search term and the host and group fast filters each narrow the list to this test's
        // agents. The deleted agent 0 must be left out.
        var listed = await agents.ListAsync(new AgentListFilter
        {
            SearchTerm = "j7-", FastFilters = [new(FilterElements.Host, hostId.ToString()), new(FilterElements.AgentGroup, group.Id.ToString())]
        }, [new() { Field = "agent", Dir = SortType.Desc }], 0, 10);
        // Only agent 1 remains, so the descending sort on "agent" has a single item to order.
        Assert.Equal([agentIds[1]], listed.Items.Select(a => a.Id));
        // The agent-groups column offers the agent-group filter that the list reads.
        Assert.Equal(FilterElements.AgentGroup, FilterColumnsMapper.FastFiltersMapping(typeof(GalmeRo.Common.ViewModels.Lists.AgentListItem))["agentGroups"]);
        // The streaming listing applies the same search term and yields the same single agent.
        Assert.Equal([agentIds[1]], await agents.StreamAsync(new AgentListFilter { SearchTerm = "j7-" }, []).Select(a => a.Id).ToListAsync());
        var groups = await provider.GetRequiredService<IAgentGroupsService>().ListAsync(new AgentGroupsListFilter { SearchTerm = "j7-" }, [], 0, 0, 10);
        Assert.Equal([group.Id], groups.Items.Select(g => g.Id));
        // Passing true to GetByIdAsync returns the editable model with screen width and group ids
        // filled in.
        var edit = (await agents.GetByIdAsync(agentIds[1], true))!;
        Assert.Equal(801, edit.ScreenWidth);
        Assert.Equal([group.Id], edit.AgentGroupIds);
        edit.Name = "j7-renamed";
        // Clearing the group ids unbinds agent 1, which the group check below confirms.
        edit.AgentGroupIds = [];
        // Credential settings must exist before a password can be encrypted and stored for the
        // agent.
        await provider.GetRequiredService<ICredentialManager>().EnsureCredentialInfoExistAsync(); // as the initialiser does; another test may have wiped it
        (edit.WithCredential, edit.Login, edit.Password) = (true, "robot", await provider.GetRequiredService<IEncryptionService>().EncryptValue("secret"));
        await agents.UpdateAsync(edit);
        // Both of the host's agents count as disconnected. Agent 0 has no credentials and shows
        // ("", ""), while agent 1 shows its login and password.
        var logins = (await provider.GetRequiredService<IHostAgentsService>().GetDisconnectedAgentsInfoAsync(hostId)).Select(a => (a.Login, a.Password)).ToHashSet();
        Assert.Equal([("", ""), ("robot", "secret")], logins);
        // Only the deleted agent 0 is still bound to the group after agent 1's groups were
        // cleared.
        Assert.Equal([agentIds[0]], (await provider.GetRequiredService<IAgentGroupsService>().GetBindedAgentsAsync(group.Id)).Keys);
        // The rename is stored while the screen width stays at the 801 set at creation.
        Assert.Equal(("j7-renamed", 801), ((await agents.GetByIdAsync(agentIds[1], true))!.Name, (await agents.GetByIdAsync(agentIds[1], true))!.ScreenWidth));
    }

    /// <summary>
    /// Covers host editing, the host hub connection and info reporting, and deletion, which is
    /// refused while agents depend on the host.
    /// </summary>
    [Fact]
    public async Task J8_hosts_are_edited_connect_through_their_hub_and_are_deleted_only_without_agents()
    {
        using var scope = master.Services.CreateScope();
        var provider = scope.ServiceProvider;
        var (hostId, _, agentIds) = await CreateAgentsAsync(provider, "j8");
        var hostList = provider.GetRequiredService<IHostListService>();
        var emptyKey = Guid.NewGuid();
        // A second host with no agents. Its key is kept so that a hub token can be requested for
        // it later.
        var emptyHostId = (await hostList.CreateAsync(new HostModelNew { Name = "j8-empty", Key = emptyKey, Description = "spare", AgentsLimit = 3 }))!.Value;

        var edit = await hostList.GetByIdAsync(hostId);
        // With WithCredential off, the test expects the submitted ScreenWidth of 1024 to be stored
        // as null.
        edit.WithCredential = false;
        edit.ScreenWidth = 1024;
        edit.Description = "edited";
        await hostList.UpdateAsync(edit);
        var host = await provider.GetRequiredService<IHostsService>().GetHostById(hostId);
        Assert.Equal(("edited", (int?)null), (host.Description, host.ScreenWidth));
        Assert.Equal(agentIds.ToHashSet(), (await provider.GetRequiredService<IHostsService>().GetAgentsByHost(hostId)).Select(a => a.Id).ToHashSet());

        // The host facade reads the edited description back.
        Assert.Equal("edited", (await provider.GetRequiredService<IHostFacadesService>().GetByHostIdAsync(hostId)).Host.Description);
        var facades = (await provider.GetRequiredService<IHostFacadeListService>().ListAsync(new HostFacadeListFilter(), [], 0, 1000)).Items;
        Assert.Equal(agentIds.ToHashSet(), facades.Single(f => f.Id == hostId).Agents.Select(a => a.Id).ToHashSet());
        // The empty host appears in the facade list with an empty agent list.
        Assert.Empty(facades.Single(f => f.Id == emptyHostId).Agents);

        // A token for an unknown key throws ItemNotFoundException.
        await Assert.ThrowsAsync<GalmeRo.Common.Infrastructure.Exceptions.ItemNotFoundException>(() => hostList.GetTokenAsync(Guid.NewGuid()));
        var hosts = provider.GetRequiredService<IHostsService>();
        Assert.False(await hosts.IsHostConnectedAsync(emptyHostId));
        // The host signs in with the token issued for its key. It needs no callbacks, because it
        // only invokes server methods.
        await using (var hub = await ConnectAsync("/hostHub", (await hostList.GetTokenAsync(emptyKey)).Token, _ => { }))
        {
            // The connected flag is set asynchronously, so this polls up to 5 seconds.
            for (var i = 0; i < 50 && !await hosts.IsHostConnectedAsync(emptyHostId); i++) await Task.Delay(100);
            Assert.True(await hosts.IsHostConnectedAsync(emptyHostId));
            Assert.Equal("2.5.1", (await hosts.GetConnectedHost(await hosts.GetHostById(emptyHostId))).HostVersion);
            // The connection belongs to the empty host only; the other host stays disconnected.
            Assert.False(await hosts.IsHostConnectedAsync(hostId));
            // The client pushes its machine info, and the host info storage then returns the same
            // computer name.
            await hub.InvokeAsync("UpdateHostInfoExtAsync", new ClientInfo { ComputerName = "j8-pc" });
            var hostInfos = provider.GetRequiredService<GalmeRo.BusinessLogic.Abstractions.Services.ClientInfoService.IHostInfoStorageService>();
            Assert.Equal("j8-pc", (await hostInfos.GetClientInfoAsync(emptyHostId))!.ComputerName);
            // The list model maps each host id to its IsConnect flag, which must agree with the
            // live connection.
            var listed = (await hostList.ListAsync(new HostListFilter(), [], 0, 1000)).Items.ToDictionary(h => h.Id, h => h.Host.IsConnect);
            Assert.Equal((true, false), (listed[emptyHostId], listed[hostId]));
            await hub.StopAsync();
        }
        // After StopAsync the host must be reported disconnected again within about 5 seconds.
        for (var i = 0; i < 50 && await hosts.IsHostConnectedAsync(emptyHostId); i++) await Task.Delay(100);
        Assert.False(await hosts.IsHostConnectedAsync(emptyHostId));

        // Deleting a host that has agents does not throw. The result lists the dependent agents,
        // and the host keeps IsDeleted false.
        var refused = await hostList.DeleteByIdAsync(hostId);
        Assert.Equal(agentIds.ToHashSet(), refused.DependentAgents.Keys.ToHashSet());
        Assert.Empty((await hostList.DeleteByIdAsync(emptyHostId)).DependentAgents);
        // The empty host is deleted by marking it IsDeleted; it can still be read by id.
        Assert.True((await hosts.GetHostById(emptyHostId)).IsDeleted);
        Assert.False((await hosts.GetHostById(hostId)).IsDeleted);
    }

    /// <summary>
    /// A work definition of the default queue (1) run by the given agent group, with a project.
    /// </summary>
    private static async Task<WorkDefinition> CreateWorkDefinitionAsync(IServiceProvider provider, string name, long agentGroupId)
    {
        // Runs in one transaction, and a failure inside rolls back both inserts.
        return await provider.GetRequiredService<IMasterDatabaseFactory>().RunInTransactionAsync(async db =>
        {
            var project = db.Insert(new RpaProject { Name = name + "-project" });
            // Saving without committing assigns project.Id, which the definition needs, while the
            // project and the definition are still committed together.
            await db.SaveChangesWithoutTransactionCommitAsync();
            // The definition runs on queue 1 with the given agent group and an ExecutionTimeout of
            // 600.
            var definition = db.Insert(new WorkDefinition
            {
                Name = name, Description = "", ProjectId = project.Id, WorkQueueId = 1, AgentGroupIds = [agentGroupId], ExecutionTimeout = 600
            });
            await db.CommitAsync();
            // The returned entity carries the ids assigned by the commit.
            return definition;
        }, SystemUser);
    }

    /// <summary>
    /// Inserts a work item directly, bypassing the start services and their licence checks. created
    /// defaults to the current UTC time, and J27 passes an earlier time to make an item stale.
    /// </summary>
    private static async Task<long> InsertWorkItemAsync(IServiceProvider provider, long definitionId, WorkStatus status, long? agentId, DateTime? created = null) =>
        await provider.GetRequiredService<IMasterDatabaseFactory>().RunInTransactionAsync(async db =>
        {
            var item = db.Insert(new WorkItem
            {
                WorkQueueId = 1, WorkDefinitionId = definitionId, WorkStatus = status, AgentId = agentId,
                CreationTime = created ?? DateTime.UtcNow, WorkflowSchemaParameters = ""
            });
            // The id is read after the commit so that it is the stored value.
            await db.CommitAsync();
            return item.Id;
        }, SystemUser);

    /// <summary>
    /// Covers start refusal, sending a start to an agent, resending after reconnection, log
    /// batches, stopping and the timeout job.
    /// </summary>
    [Fact]
    public async Task J18_a_start_is_refused_for_the_licence_and_a_running_item_is_stopped_and_timed_out_on_its_agent()
    {
        using var scope = master.Services.CreateScope();
        var provider = scope.ServiceProvider;
        var (_, group, agentIds) = await CreateAgentsAsync(provider, "j18");
        var definition = await CreateWorkDefinitionAsync(provider, "j18-work", group.Id);
        var emptyGroup = await provider.GetRequiredService<IAgentGroupsService>().CreateAsync(new AgentGroup { Name = "j18-empty" });
        // This definition's group has no agents, so a validated start is expected to find none.
        var orphan = await CreateWorkDefinitionAsync(provider, "j18-orphan", emptyGroup.Id);
        var work = provider.GetRequiredService<IWorkService>();

        var userWorks = provider.GetRequiredService<IUserWorksService>();
        var factory = provider.GetRequiredService<IMasterDatabaseFactory>();
        // With ValidateResources set, the orphan definition fails with AgentsForStartNotFound, and
        // the real one fails with NoVacantLicense because no robot licence is stored.
        Assert.Equal(WorkItemStartStatus.AgentsForStartNotFound, (await userWorks.StartWorkAsync(
            new WorkLaunchModel { WorkDefinitionId = orphan.Id, ValidateResources = true }, default)).WorkItemStartStatus);
        Assert.Equal(WorkItemStartStatus.NoVacantLicense, (await userWorks.StartWorkAsync(
            new WorkLaunchModel { WorkDefinitionId = definition.Id, ValidateResources = true }, default)).WorkItemStartStatus);
        // Without validation the start only queues the item, which is then cancelled.
        var queued = await userWorks.StartWorkAsync(new WorkLaunchModel { WorkDefinitionId = definition.Id }, default);
        Assert.Equal(WorkItemStartStatus.AddedToQueue, queued.WorkItemStartStatus);
        await userWorks.CancelWorkItemAsync(queued.WorkItemId!.Value);
        Assert.Equal(WorkStatus.Canceled, (await factory.GetByIdAsync<WorkItem>(queued.WorkItemId.Value, customUser: SystemUser))!.WorkStatus);

        // Behind the licence: an item the start would have put on agent 0.
        var stops = 0;
        // Completed on the second StopRobotAsync call the reconnected agent receives, which the
        // count in stops tracks.
        var stopped = new TaskCompletionSource();
        // Captures the file, entry point and parameters of the first RunRobotAsync call.
        var run = new TaskCompletionSource<(byte[] File, string EntryPoint, string Parameters)>();
        var hub = await ConnectAgentAsync(provider, agentIds[0], c =>
            c.On<byte[], string, string>("RunRobotAsync", (file, entryPoint, parameters) => run.TrySetResult((file, entryPoint, parameters))));
        await WaitForAgentAsync(provider, agentIds[0], a => a.State == AgentState.Connected && a.Detailed.AgentInfo != null);
        // The item is inserted as InProgress on agent 0 to stand for a start past the licence
        // check.
        var itemId = await InsertWorkItemAsync(provider, definition.Id, WorkStatus.InProgress, agentIds[0]);
        // Stores a project version with the bytes 1, 2 and 3 and the entry point "Main.xaml". The
        // agent must receive exactly these.
        var version = await factory.RunInTransactionAsync(async db =>
        {
            var stored = await provider.GetRequiredService<IStoredEntityService>().CreateAsync(db,
                new RpaProjectVersion { ProjectId = definition.ProjectId, Version = "1.0.0", EntryPoint = "Main.xaml" }, new MemoryStream([1, 2, 3]));
            await db.CommitAsync();
            return stored;
        }, SystemUser);
        var agents = provider.GetRequiredService<IAgentsService>();
        // The launch model's WorkItem carries only the id and the definition id. The send works
        // from these and the given agent and version.
        WorkItemLaunchModel Launch(Agent agent, long id) => new()
        {
            Agent = agent, ProjectVersion = version, WorkDefinition = definition, WorkItem = new WorkItem { Id = id, WorkDefinitionId = definition.Id }
        };
        // A send to a connected agent returns true. The agent then receives the stored bytes, the
        // entry point and the given parameters.
        Assert.True(await work.SendStartToAgentAsync(Launch(await agents.GetAgentByIdAsync(agentIds[0]), itemId), "{\"run\":1}"));
        var received = await run.Task.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Equal([1, 2, 3], received.File);
        Assert.Equal(("Main.xaml", "{\"run\":1}"), (received.EntryPoint, received.Parameters));
        var failedId = await InsertWorkItemAsync(provider, definition.Id, WorkStatus.InProgress, agentIds[1]);
        var offline = Launch(await agents.GetAgentByIdAsync(agentIds[1]), failedId);
        // Agent 1 is offline, so the send returns false and sets StartStatus to
        // AgentIsDisconnected. The item is marked Failed.
        Assert.False(await work.SendStartToAgentAsync(offline, "{}"));
        Assert.Equal(WorkItemStartStatus.AgentIsDisconnected, offline.StartStatus);
        Assert.Equal(WorkStatus.Failed, (await factory.GetByIdAsync<WorkItem>(failedId, customUser: SystemUser))!.WorkStatus);

        // The working agent drops: it is kept waiting, and on its return it is sent its work again.
        await factory.RunInTransactionAsync(async db =>
        {
            (await db.GetByIdAsync<Agent>(agentIds[0]))!.StartWork(itemId, DateTime.UtcNow);
            (await db.GetByIdAsync<WorkDefinition>(definition.Id))!.UsedProjectVersionId = version.Id;
            // The two changes above mark agent 0 as working on the item and point the definition
            // at the stored version. They are committed together, and the reconnection below
            // expects that version's bytes to be resent.
            await db.CommitAsync();
        }, SystemUser);
        // Disposing the connection drops agent 0 without a server-side disconnect. The agent is
        // then expected to wait as Reconnecting while still Working.
        await hub.DisposeAsync();
        await WaitForAgentAsync(provider, agentIds[0], a => a.Action == AgentAction.Reconnecting && a.State == AgentState.Working);
        var resent = new TaskCompletionSource<byte[]>();
        // The new connection must be resent the same bytes, and it counts the stop requests that
        // come later.
        await using var back = await ConnectAgentAsync(provider, agentIds[0], c =>
        {
            c.On("StopRobotAsync", () => { if (++stops == 2) stopped.TrySetResult(); });
            c.On<byte[], string, string>("RunRobotAsync", (file, _, _) => resent.TrySetResult(file));
        });
        Assert.Equal([1, 2, 3], await resent.Task.WaitAsync(TimeSpan.FromSeconds(10)));
        // After the resend the agent's action clears to None, and it still holds the same item.
        await WaitForAgentAsync(provider, agentIds[0], a => a.Action == AgentAction.None && a.CurrentWorkItemId == itemId);

        // The agent's log batches go to its current item; an agent without one is refused.
        var logsService = provider.GetRequiredService<IWorkItemLogsService>();
        // The batch carries no work item id. Both messages are expected to land on agent 0's
        // current item.
        await logsService.WriteLogsAsync(new LogsBatchModel
        {
            AgentId = agentIds[0],
            LogMessages = [new() { Date = DateTime.UtcNow, Level = LogLevel.Information, Message = "step 1" }, new() { Date = DateTime.UtcNow, Level = LogLevel.Error, Message = "step 2" }]
        });
        // Agent 1 has no current item, so even an empty batch is refused with an exception.
        await Assert.ThrowsAsync<Exception>(() => logsService.WriteLogsAsync(new LogsBatchModel { AgentId = agentIds[1], LogMessages = [] }));

        await userWorks.CancelWorkItemAsync(itemId);
        // After a cancel and a stop, the definition is still listed as executing.
        await userWorks.StopWorkItemAsync(itemId);
        Assert.Contains(definition.Id, await work.GetAllExecutingWorkDefinitionIds());
        // An unknown item id yields null from SetStatusInTimedOutAsync.
        Assert.Null(await work.SetStatusInTimedOutAsync(itemId + 1000));
        // Schedules the timeout job with no delay. Its key name has the item id appended, so each
        // item gets its own job key.
        await provider.GetRequiredService<IQuartzService>().FireAndForgetWithDelayAsync<StopWorkItemByTimeoutJob>(TimeSpan.Zero,
            new JobKey(StopWorkItemByTimeoutJob.Key.Name + itemId, StopWorkItemByTimeoutJob.Key.Group), new StopWorkItemByTimeoutJobModel { WorkItemId = itemId });
        // Waits until the agent has been asked to stop twice, which takes at most 10 seconds.
        await stopped.Task.WaitAsync(TimeSpan.FromSeconds(10));

        Assert.Equal(WorkStatus.InTimedOut, (await factory.GetByIdAsync<WorkItem>(itemId, customUser: SystemUser))!.WorkStatus);
        var logs = await factory.QueryAsync<WorkItemLog, List<string>>(q => q.Where(l => l.WorkItemId == itemId).Select(l => l.Message).ToListAsync(), customUser: SystemUser);
        // Besides the two agent logs, the item holds the reconnection retry message and a message
        // that mentions the execution timeout.
        Assert.Superset(new HashSet<string> { "Retrying task send after reconnection", "step 1", "step 2" }, logs.ToHashSet());
        Assert.Contains(logs, m => m.Contains("execution timeout"));
        // Once the item is timed out, its definition no longer counts as executing.
        Assert.DoesNotContain(definition.Id, await work.GetAllExecutingWorkDefinitionIds());

        // The stopped agent's finish ends the timed-out item, once, and frees the agent.
        Assert.Equal(WorkStatus.Stopped, (await work.FinishWorkAsync(new WorkItemFinishModel(itemId, WorkStatus.Stopped))).WorkItem.WorkStatus);
        // A second finish for the same item returns no work item and does not change the outcome.
        Assert.Null((await work.FinishWorkAsync(new WorkItemFinishModel(itemId, WorkStatus.Failed))).WorkItem);
        var freed = await WaitForAgentAsync(provider, agentIds[0], a => a.CurrentWorkItemId == null);
        // The freed agent stays connected with UsedSession set.
        Assert.Equal((AgentState.Connected, true), (freed.State, freed.UsedSession));
    }

    /// <summary>
    /// Builds a robot licence model. The file is the base64 of "licence of " plus the name, and the
    /// uid is the name in lower case. With rightHash the hash is the base64 MD5 of the decoded file
    /// bytes; otherwise it is "bad".
    /// </summary>
    private static RobotLicenseModel RobotLicense(string name, bool rightHash)
    {
        var file = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("licence of " + name));
        // The validity window runs from one day ago to one day ahead, while the status starts as
        // Expired.
        return new RobotLicenseModel
        {
            Name = name, LicenseUid = name.ToLowerInvariant(), LicenseFile = file, LicenseStatus = LicenseStatus.Expired,
            LicenseHash = rightHash ? Convert.ToBase64String(System.Security.Cryptography.MD5.HashData(Convert.FromBase64String(file))) : "bad",
            ExpirationDateStart = DateTime.UtcNow.AddDays(-1), ExpirationDateEnd = DateTime.UtcNow.AddDays(1)
        };
    }

    /// <summary>
    /// Covers storing, listing and checking master and robot licences. Every check made here
    /// refuses.
    /// </summary>
    [Fact]
    public async Task J20_licences_are_stored_listed_and_checked_and_every_check_refuses()
    {
        using var scope = master.Services.CreateScope();
        var provider = scope.ServiceProvider;
        var masterList = provider.GetRequiredService<IMasterLicenseListService>();
        var expiration = provider.GetRequiredService<IMasterLicenseExpirationService>();
        var manager = provider.GetRequiredService<IMasterLicenseManager>();

        // The master licence config must exist before expiration is checked.
        await manager.CreateMasterLicenseConfigAsync(); // as the initialiser does; another test may have wiped it
        await expiration.CheckDaysUntilExpiration();
        // With no master licence stored, it is reported missing and a 32-character master uid is
        // still exposed.
        Assert.True(expiration.IsLicenseMissing);
        var masterUid = expiration.MasterUid;
        Assert.Equal(32, masterUid.Length);
        // Once a file is stored, the licence is no longer missing and no day count is given, while
        // the master uid stays the same.
        await masterList.CreateAsync(new MasterLicenseModel { LicFile = "bWFzdGVy" });
        await expiration.CheckDaysUntilExpiration();
        Assert.Equal((false, (int?)null, masterUid), (expiration.IsLicenseMissing, expiration.DaysTillLicenseExpiration, expiration.MasterUid));
        var view = await manager.GetMasterLicenseValidationResultAsync((await masterList.GetLicenseAsync())!.LicFile);
        // Validating the stored file gives the status Absent, even though the licence exists.
        Assert.Equal((LicenseStatus.Absent, true, masterUid), (view.Status, view.LicenseExists, view.MasterUID));
        await masterList.DeleteAsync();
        Assert.Null(await masterList.GetLicenseAsync());

        var robots = provider.GetRequiredService<IRobotLicenseService>();
        await robots.AddAsync([RobotLicense("J20_001", true), RobotLicense("J20_002", false)]);
        // With J20_001 and J20_002 stored, the next unique number asked for from 1 is 3.
        Assert.Equal(3, await robots.GetUniqueLicenseNameAsync("J20", 1));
        // Uid lookups use the lower-case uid set by the helper.
        Assert.Equal((true, false), (await robots.CheckLicenseUidExistsAsync("j20_002"), await robots.CheckLicenseUidExistsAsync("j20_003")));

        var competitive = provider.GetRequiredService<ICompetitiveLicenseManager>();
        // Even the licence with the right hash validates as Absent, so none of these licences
        // count as valid.
        Assert.Equal(LicenseStatus.Absent, competitive.ValidateRobotLicense(RobotLicense("J20_001", true).LicenseFile!).Status);
        Assert.DoesNotContain(await competitive.GetValidRobotLicensesAsync(), l => l.Name!.StartsWith("J20"));
        Assert.False(await competitive.AnyLicenseExistsAsync(new CompetitiveLicenseRequest("admin", LicenseRequester.Agent)));
        // With no valid licence, locking one for an agent throws LicenseNotFoundException.
        await Assert.ThrowsAsync<LicenseNotFoundException>(() => competitive.LockVacantLicenseAsync(new CompetitiveLicenseRequest("admin", LicenseRequester.Agent)));
        Assert.False(await provider.GetRequiredService<IWorkItemLicenseManager>().AnyLicensesExistAsync(1));
        Assert.Empty((await provider.GetRequiredService<ILicenseUtilizationListService>().ListAsync(new LicenseUtilizationListFilter(), [], 0, 0, 100)).Items);

        // The ids are cast to int because BulkDeleteAsync takes a list of int.
        var ids = await provider.GetRequiredService<IMasterDatabaseFactory>().QueryAsync<GalmeRo.Common.Models.Entities.RobotLicense, List<int>>(q =>
            q.Where(l => l.Name!.StartsWith("J20")).Select(l => (int)l.Id).ToListAsync(), customUser: SystemUser);
        // The -1 matches no licence. The result holds only the real ids, each mapped to its
        // licence name.
        var deleted = await robots.BulkDeleteAsync([.. ids, -1]);
        Assert.Equal(ids.ToHashSet(), deleted.Keys.ToHashSet());
        Assert.Equal(["J20_001", "J20_002"], deleted.Values.Select(v => v.name).Order());
        Assert.False(await robots.CheckLicenseUidExistsAsync("j20_001"));
    }

    /// <summary>
    /// The job is built with its dependencies from the provider and run with a null context, so a
    /// job that reads its context would fail here.
    /// </summary>
    private static async Task RunJobAsync<TJob>(IServiceProvider provider) where TJob : IJob =>
        await ActivatorUtilities.CreateInstance<TJob>(provider).Execute(null!);

    /// <summary>
    /// Runs each background job by hand and checks its effect on queue items, work items, agents
    /// and licences.
    /// </summary>
    [Fact]
    public async Task J27_the_background_jobs_time_out_queue_items_stop_stale_work_finish_idle_agents_and_refuse_licences()
    {
        using var scope = master.Services.CreateScope();
        var provider = scope.ServiceProvider;
        var scheduler = await provider.GetRequiredService<ISchedulerFactory>().GetScheduler();
        // The scheduler is paused, and the test waits until no job is running, so scheduled runs
        // do not act on this test's rows between the manual runs.
        await scheduler.PauseAll();
        while ((await scheduler.GetCurrentlyExecutingJobs()).Count > 0) await Task.Delay(100);
        try
        {
            var factory = provider.GetRequiredService<IMasterDatabaseFactory>();
            var now = DateTime.UtcNow;

            // Queue items: a New one past its deadline times out, and one processed longer than its
            // queue's 5 minutes; the others stay.
            var ids = await factory.RunInTransactionAsync(async db =>
            {
                // A MaxExecutionTime of 5 means 5 minutes, going by the expectations below.
                var queue = db.Insert(new DataQueue { Name = "j27-queue", UniqueStatuses = "", MaxExecutionTime = 5 });
                await db.SaveChangesWithoutTransactionCommitAsync();
                // Expected in order: past the deadline by 1 minute, timed out; deadline 1 hour
                // ahead, stays New; processing for 10 minutes, more than 5, timed out; processing
                // for 1 minute, stays Processing.
                DataQueueItem[] items =
                [
                    new() { Status = QueueItemStatus.New, DeadlineDate = now.AddMinutes(-1) },
                    new() { Status = QueueItemStatus.New, DeadlineDate = now.AddHours(1) },
                    new() { Status = QueueItemStatus.Processing, ProcessStartTime = now.AddMinutes(-10) },
                    new() { Status = QueueItemStatus.Processing, ProcessStartTime = now.AddMinutes(-1) }
                ];
                foreach (var item in items)
                {
                    (item.DataQueueId, item.CreationTime, item.Table) = (queue.Id, now.AddMinutes(-20), "");
                    db.Insert(item);
                }
                await db.CommitAsync();
                // Ids are read after the commit. The check orders by id, so the expected statuses
                // follow insertion order.
                return items.Select(i => i.Id).ToArray();
            }, SystemUser);
            await RunJobAsync<CheckQueueItemsTimeOutJob>(provider);
            var queueStatuses = await factory.QueryAsync<DataQueueItem, List<QueueItemStatus>>(q => q.Where(i => ids.Contains(i.Id)).OrderBy(i => i.Id).Select(i => i.Status).ToListAsync(), customUser: SystemUser);
            Assert.Equal([QueueItemStatus.TimedOut, QueueItemStatus.New, QueueItemStatus.TimedOut, QueueItemStatus.Processing], queueStatuses);

            // Work items: a New one older than its definition's start time-out is stopped.
            var (_, group, agentIds) = await CreateAgentsAsync(provider, "j27");
            var definition = await CreateWorkDefinitionAsync(provider, "j27-work", group.Id);
            await factory.RunInTransactionAsync(async db =>
            {
                (await db.GetByIdAsync<WorkDefinition>(definition.Id))!.WorkQueueStartTimeout = 5;
                await db.CommitAsync();
            }, SystemUser);
            var staleId = await InsertWorkItemAsync(provider, definition.Id, WorkStatus.New, null, now.AddMinutes(-10));
            var freshId = await InsertWorkItemAsync(provider, definition.Id, WorkStatus.New, null, now);
            await RunJobAsync<CheckWorkItemsValidityJob>(provider);
            Assert.Equal(WorkStatus.Stopped, (await factory.GetByIdAsync<WorkItem>(staleId, customUser: SystemUser))!.WorkStatus);
            Assert.Equal(WorkStatus.New, (await factory.GetByIdAsync<WorkItem>(freshId, customUser: SystemUser))!.WorkStatus);

            // The run from the queues finds the connected agent, and the robot licence refuses the start.
            var runs = 0;
            // Agent 0 reports Idle and counts any run it is sent. Agent 1 reports that it is
            // working.
            await using var idle = await ConnectAgentAsync(provider, agentIds[0], c =>
            {
                c.On("GetStateAsync", () => new StateModel(LifeState.Idle, null));
                c.On<byte[], string, string>("RunRobotAsync", (_, _, _) => runs++);
            });
            await using var busy = await ConnectAgentAsync(provider, agentIds[1], c => c.On("GetStateAsync", () => new StateModel(LifeState.Working, 1)));
            await WaitForAgentAsync(provider, agentIds[1], a => a.State == AgentState.Connected && a.Detailed.AgentInfo != null);
            await WaitForAgentAsync(provider, agentIds[0], a => a.State == AgentState.Connected && a.Detailed.AgentInfo != null);
            // The job is expected to pick the fresh item, find no vacant licence and leave it New
            // with no agent. A "No vacant license" message is logged on the item.
            await RunJobAsync<RunWorkItemsFromQueuesJob>(provider);
            var refused = (await factory.GetByIdAsync<WorkItem>(freshId, customUser: SystemUser))!;
            Assert.Equal((WorkStatus.New, (long?)null, 0), (refused.WorkStatus, refused.AgentId, runs));
            Assert.Contains(await factory.QueryAsync<WorkItemLog, List<string>>(q => q.Where(l => l.WorkItemId == freshId).Select(l => l.Message).ToListAsync(), customUser: SystemUser),
                m => m == "No vacant license");

            // Working agents: an agent idle for 20 minutes that still holds a running item gets it finished.
            var held = new long[2];
            // Both agents get an InProgress item and are marked working since 20 minutes ago while
            // connected.
            for (var i = 0; i < 2; i++)
            {
                held[i] = await InsertWorkItemAsync(provider, definition.Id, WorkStatus.InProgress, agentIds[i]);
                var agentId = agentIds[i];
                var itemId = held[i];
                await factory.RunInTransactionAsync(async db =>
                {
                    var agent = (await db.GetByIdAsync<Agent>(agentId))!;
                    agent.StartWork(itemId, now.AddMinutes(-20));
                    agent.State = AgentState.Connected;
                    await db.CommitAsync();
                }, SystemUser);
            }
            // Agent 0 reports Idle, so its held item is finished as Succeed and the agent is
            // freed. Agent 1 reports Working, so its item stays InProgress.
            await RunJobAsync<CheckWorkingAgentsJob>(provider);
            Assert.Equal(WorkStatus.Succeed, (await factory.GetByIdAsync<WorkItem>(held[0], customUser: SystemUser))!.WorkStatus);
            Assert.Null((await factory.GetByIdAsync<Agent>(agentIds[0], customUser: SystemUser))!.CurrentWorkItemId);
            Assert.Equal(WorkStatus.InProgress, (await factory.GetByIdAsync<WorkItem>(held[1], customUser: SystemUser))!.WorkStatus);

            // Robot licences: each stored one is checked again and refused, a wrong file hash as a file error.
            await provider.GetRequiredService<IRobotLicenseService>().AddAsync([RobotLicense("J27_001", true), RobotLicense("J27_002", false)]);
            // The job checks each stored licence again. Ordered by name, J27_001 with the right
            // hash becomes Absent and J27_002 with the wrong hash becomes FileError.
            await RunJobAsync<CheckRobotLicensesValidityJob>(provider);
            var statuses = await factory.QueryAsync<GalmeRo.Common.Models.Entities.RobotLicense, List<LicenseStatus>>(q =>
                q.Where(l => l.Name!.StartsWith("J27")).OrderBy(l => l.Name).Select(l => l.LicenseStatus).ToListAsync(), customUser: SystemUser);
            Assert.Equal([LicenseStatus.Absent, LicenseStatus.FileError], statuses);
        }
        finally
        {
            // Resuming in finally restarts the scheduler even when an assertion above fails.
            await scheduler.ResumeAll();
        }
    }

    /// <summary>
    /// Covers agent client info, the agent locker and the stream registry.
    /// </summary>
    [Fact]
    public async Task J9_an_agent_reports_its_client_info_and_agents_are_locked_and_streamed_one_at_a_time()
    {
        using var scope = master.Services.CreateScope();
        var provider = scope.ServiceProvider;
        var (_, _, agentIds) = await CreateAgentsAsync(provider, "j9");
        // The connection is used only to push client info and closes at the end of the using
        // statement.
        await using (var hub = await ConnectAgentAsync(provider, agentIds[0], _ => { }))
            await hub.InvokeAsync("UpdateAgentInfoExtAsync", new ClientInfo { ComputerName = "j9-pc", OperationSystem = "Debian", MacAddress = "00:11" });
        var infos = provider.GetRequiredService<GalmeRo.BusinessLogic.Abstractions.Services.ClientInfoService.IAgentInfoStorageService>();
        Assert.Equal(("j9-pc", "Debian"), ((await infos.GetClientInfoAsync(agentIds[0]))!.ComputerName, (await infos.GetClientInfoAsync(agentIds[0]))!.OperationSystem));
        // Agent 1 never reported anything, so it has no stored info.
        Assert.Null(await infos.GetClientInfoAsync(agentIds[1]));

        var locker = provider.GetRequiredService<IAgentLocker>();
        var agents = provider.GetRequiredService<IAgentsService>();
        var (first, second) = (await agents.GetAgentByIdAsync(agentIds[0]), await agents.GetAgentByIdAsync(agentIds[1]));
        var tracker = Guid.NewGuid();
        // A lock belongs to one tracker. A second tracker cannot lock the same agent, but the same
        // tracker can lock another agent.
        Assert.True(locker.Lock(first, tracker));
        Assert.False(locker.Lock(first, Guid.NewGuid()));
        Assert.True(locker.Lock(second, tracker));
        // GetStatus maps each locked agent id to its tracker.
        Assert.Equal(tracker, locker.GetStatus()[agentIds[0]]);
        Assert.True(locker.Release(first));
        Assert.False(locker.CheckLock(first));
        Assert.True(locker.CheckLock(second));
        // A null agent is not released and returns false, while a real locked agent is.
        Assert.False(locker.ManualRelease(null!));
        Assert.True(locker.ManualRelease(second));

        var streams = provider.GetRequiredService<IStreamRegistry>();
        // Streams are keyed by ClientId. A second request returns the same proxy, so two agents
        // give two active streams with no subscribers.
        var proxy = await streams.GetOrCreateAsync(first.ClientId);
        Assert.Same(proxy, await streams.GetOrCreateAsync(first.ClientId));
        await streams.GetOrCreateAsync(second.ClientId);
        Assert.Equal((2, 0, true), (streams.GetActiveStreamsCount(), streams.GetTotalSubscribersCount(), streams.CanCreateStream()));
        await streams.RemoveAsync(first.ClientId);
        // Removing an unknown id is accepted without an error.
        await streams.RemoveAsync("no such agent");
        Assert.Equal([second.ClientId], await streams.GetActiveAgentsAsync());
        // The last stream is removed, so this test leaves no stream behind in the shared registry.
        await streams.RemoveAsync(second.ClientId);
    }
}
