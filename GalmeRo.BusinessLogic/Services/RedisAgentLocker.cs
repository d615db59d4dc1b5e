/*
 * Keeps one Redis string key per agent, 'agent:lock:' plus the agent Id, whose value is the work
 * tracker Guid of the current holder. Lock, Release and CheckLock map to SET NX, DEL and EXISTS on
 * that key. GetStatus scans every server endpoint to report all locks currently held.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using GalmeRo.Common.Models.Entities;

using GalmeRo.BusinessLogic.Abstractions.Services;

using StackExchange.Redis;

using static System.Guid;


namespace GalmeRo.BusinessLogic.Services;
public class RedisAgentLocker : IAgentLocker
{
    private const string KeyPrefix = "agent:lock:";
    private readonly IConnectionMultiplexer _multiplexer;
    private readonly IDatabase _dataBase;

    public RedisAgentLocker(IConnectionMultiplexer multiplexer)
    {
        _multiplexer = multiplexer;
        _dataBase = multiplexer.GetDatabase();
    }

    public bool Lock([DisallowNull] Agent agent, in Guid workTracker)
    {
        ArgumentNullException.ThrowIfNull(agent);

        string key = KeyPrefix + agent.Id.ToString();
        string value = workTracker.ToString();
        // When.NotExists makes the set fail while any holder exists, so only the first caller gets
        // true. No expiry is given, so the key stays until it is released.
        return _dataBase.StringSet(key, value, when: When.NotExists);
    }

    public bool Release([DisallowNull] Agent agent)
    {
        ArgumentNullException.ThrowIfNull(agent);

        string key = KeyPrefix + agent.Id.ToString();
        // Deletes the key whatever tracker it holds; returns false if no key existed.
        return _dataBase.KeyDelete(key);
    }
    public bool CheckLock([DisallowNull] Agent agent)
    {
        ArgumentNullException.ThrowIfNull(agent);

        string key = KeyPrefix + agent.Id.ToString();
        return _dataBase.KeyExists(key);
    }

    public Dictionary<long, Guid> GetStatus()
    {
        Dictionary<long, Guid> activeLocksOnWeb = [];
        // Keys matching the prefix pattern are enumerated on the server behind each endpoint.
        IEnumerable<RedisKey> allKeys = _multiplexer.GetEndPoints().SelectMany(endPoint =>
        {
            IServer redisServer = _multiplexer.GetServer(endPoint);
            return redisServer.Keys(pattern: KeyPrefix + "*");
        });

        foreach (RedisKey key in allKeys)
        {
            // Keys whose suffix is not a number, or whose value is missing or not a Guid, are
            // skipped. The indexer overwrites instead of throwing if the same key comes from more
            // than one endpoint.
            if (long.TryParse(key.ToString()[KeyPrefix.Length..], out long agentId))
            {
                RedisValue value = _dataBase.StringGet(key);

                if (value.HasValue && TryParse(value.ToString(), out Guid workTrack))
                {
                    activeLocksOnWeb[agentId] = workTrack;
                }
            }
        }
        return activeLocksOnWeb;
    }

    public bool ManualRelease(Agent agent)
    {
        // Unlike Release, a null agent yields false instead of an exception.
        if (agent == null)
        {
            return false;
        }
        else
        {
            return Release(agent);
        }
    }
}
