using EVVIVIO.RPA.Contracts.SignalR.Model;
using GalmeRo.BusinessLogic.Abstractions.Services.ClientInfoService;
using GalmeRo.Infrastructure.MasterLockLib.Distributed;
using GalmeRo.Infrastructure.MasterLockLib.Interfaces;
using Master;
using Microsoft.Extensions.DependencyInjection;

namespace GalmeRo.Tests;

/// <summary>
/// The start in cluster mode (IsCluster: true, Redis on 127.0.0.1:6379) on a fresh database, built and initialised as
/// Master's Program does; not run, as Quartz keeps the first host's logging for the whole process.
/// </summary>
public sealed class ClusterFixture() : MasterFixture(false, "--IsCluster=true", "--RedisConnection=127.0.0.1:6379");

/// <summary>
/// AddMaster sets the process-wide feature flags, so these run alone, after the other collections.
/// </summary>
[CollectionDefinition(nameof(ClusterCollection), DisableParallelization = true)]
public sealed class ClusterCollection : ICollectionFixture<ClusterFixture>;

/// <summary>
/// Two cluster nodes: the fixture's and a second start on the same database.
/// </summary>
[Collection(nameof(ClusterCollection))]
public class ClusterTests(ClusterFixture fixture)
{
    [Fact]
    public async Task J1_J37_J9_a_second_node_starts_and_shares_locks_and_agent_info_through_Redis()
    {
        // J1: a second start on the database the first one migrated and seeded
        await using var secondStart = MasterStartup.BuildMaster(fixture.Args);
        await secondStart.Services.InitializeMasterAsync();
        var node1 = fixture.Services;
        var node2 = secondStart.Services;
        var run = Guid.NewGuid().ToString("N");

        // J37: a lock held on one node keeps the other node's taker of that name waiting until it is released
        var locks1 = node1.GetRequiredService<IMasterLockProvider>();
        var locks2 = node2.GetRequiredService<IMasterLockProvider>();
        Assert.IsType<RedisLockProvider>(locks1);
        var first = locks1.CreateLock("j37-" + run).Lock();
        using (locks2.CreateLock("j37-other-" + run).Lock()) { }   // another name is free
        var second = Task.Run(() => locks2.CreateLock("j37-" + run).Lock());
        Assert.NotSame(second, await Task.WhenAny(second, Task.Delay(500)));
        await first.DisposeAsync();
        using (await second.WaitAsync(TimeSpan.FromSeconds(10))) { }

        // J9: client info written on one node is read on the other; an agent never written has none
        var agents1 = node1.GetRequiredService<IAgentInfoStorageService>();
        var agents2 = node2.GetRequiredService<IAgentInfoStorageService>();
        var id = Random.Shared.NextInt64(1L << 40, 1L << 50);
        var at = DateTimeOffset.UtcNow;
        await agents1.UpdateClientInfoAsync(id, new ClientInfo { ComputerName = "pc-" + run, OperationSystem = "Linux", MacAddress = "00:11", DateTime = at });
        await agents1.UpdateClientInfoAsync(id + 1, new ClientInfo { ComputerName = "other", UsingLocalLicense = true });
        await agents2.UpdateClientInfoAsync(id, new ClientInfo { ComputerName = "pc-" + run, OperationSystem = "Windows", MacAddress = "00:11", DateTime = at });

        var read = await agents1.GetClientInfoAsync(id);
        Assert.Equal(("pc-" + run, "Windows", "00:11", at, false), (read.ComputerName, read.OperationSystem, read.MacAddress, read.DateTime, read.UsingLocalLicense));
        var other = await agents2.GetClientInfoAsync(id + 1);
        Assert.Equal(("other", true), (other.ComputerName, other.UsingLocalLicense));
        Assert.Null(await agents2.GetClientInfoAsync(id + 2));
    }
}
