using System;
using System.Collections.Generic;

using GalmeRo.Common.Models.Entities;

using StackExchange.Redis;

namespace GalmeRo.BusinessLogic.Abstractions.Services;

/// <summary>
/// Interface for using Redis as a locking mechanism for agents.
/// </summary>
public interface IAgentLocker
{
    /// <summary>
    /// Locks the agent in Redis.
    /// </summary>
    /// <returns>
    /// <para><see langword="true"/> when the agent is successfully locked.</para>
    /// <para><see langword="false"/> when the agent is already locked.</para>
    /// </returns>
    bool Lock(Agent agent, in Guid workTracker);

    /// <summary>
    /// Releases the agent in Redis.
    /// </summary>
    /// <returns>
    /// <para><see langword="true"/> when the agent is successfully released.</para>
    /// <para><see langword="false"/> when the agent was not locked.</para>
    /// </returns>
    bool Release(Agent agent);

    /// <summary>
    /// Checks whether the agent is locked or not.
    /// </summary>
    /// <returns>
    /// <para><see langword="true"/> when the agent is currently locked.</para>
    /// <para><see langword="false"/> when the agent is not locked.</para>
    /// </returns>
    bool CheckLock(Agent agent);

    /// <summary>
    /// Returns the current locks as agent id to work tracker, read from every Redis endpoint.
    /// </summary>
    Dictionary<long, Guid> GetStatus();

    /// <summary>
    /// Manually releases the agent from redis as a last-resort fallback mechanism if we can't contact the agent.
    /// </summary>
    bool ManualRelease(Agent agent);
}
