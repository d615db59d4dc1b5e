/*
 * Per-agent locking tied to a work tracker Guid, with release, check, manual release, and a status
 * map from long keys to Guid values.
 */
using GalmeRo.Common.Models.Entities;
using System.Diagnostics.CodeAnalysis;

namespace GalmeRo.BusinessLogic.Abstractions.Services;

public interface IAgentLocker
{
    /// <summary>
    /// The tracker Guid is passed as a readonly reference.
    /// </summary>
    bool Lock([DisallowNull] Agent agent, in Guid workTracker);
    bool Release([DisallowNull] Agent agent);
    bool CheckLock([DisallowNull] Agent agent);
    Dictionary<long, Guid> GetStatus();
    bool ManualRelease(Agent agent);
}
