using GalmeRo.BusinessLogic.Abstractions.Services.ClientInfoService;
using StackExchange.Redis;

namespace GalmeRo.BusinessLogic.Services.ClientInfoService;

/// <summary>
/// Stores agent client info in Redis as JSON under keys of the form "AgentInfoStorage:{agentId}",
/// with a long agent id.
/// </summary>
public sealed class AgentInfoClusterStorageService(IConnectionMultiplexer connectionMultiplexer) : GenericClientInfoClusterStorageService<long>(connectionMultiplexer, "AgentInfoStorage"), IAgentInfoStorageService;
