using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.Common.Models.Entities;

using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;

namespace GalmeRo.BusinessLogic.Services;

public class LocalAgentLocker : IAgentLocker
{
    ConcurrentDictionary<long, Guid> Agents { get; init; }

    public LocalAgentLocker()
    {
        Agents = new();
    }

    public bool CheckLock([DisallowNull] Agent agent)
    {
        return Agents.ContainsKey(agent.Id);
    }

    public bool Lock([DisallowNull] Agent agent, in Guid workTracker)
    {
        // Check and add are separate steps; TryAdd keeps only one holder per agent, and
        // its result decides which caller gets true under a race.
        if (CheckLock(agent)) return false;

        return Agents.TryAdd(agent.Id, workTracker);
    }

    public bool Release([DisallowNull] Agent agent)
    {
        return Agents.TryRemove(agent.Id, out _);
    }

    public Dictionary<long, Guid> GetStatus()
    {
        return Agents.ToDictionary(x => x.Key, y => y.Value);
    }

    /// <summary>
    /// Unlike Release, tolerates a null agent and reports false.
    /// </summary>
    public bool ManualRelease(Agent agent)
    {
        if(agent is null)
            return false;

        return Release(agent);

    }

    /// <summary>
    /// The explicit interface member forwards to the public Lock so both paths behave the same.
    /// </summary>
    bool IAgentLocker.Lock(Agent agent, in Guid workTracker)
    {
        return Lock(agent, workTracker);
    }
}
