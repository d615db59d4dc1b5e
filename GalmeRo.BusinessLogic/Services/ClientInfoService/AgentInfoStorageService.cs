using GalmeRo.BusinessLogic.Abstractions.Services.ClientInfoService;

namespace GalmeRo.BusinessLogic.Services.ClientInfoService;

/// <summary>
/// Keeps agent client info in process memory, keyed by a long agent id.
/// </summary>
public sealed class AgentInfoStorageService() : GenericClientInfoStorageService<long>(), IAgentInfoStorageService;
