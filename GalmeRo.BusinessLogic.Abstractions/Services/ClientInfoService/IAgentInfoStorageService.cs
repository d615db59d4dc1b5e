namespace GalmeRo.BusinessLogic.Abstractions.Services.ClientInfoService;

/// <summary>
/// Live client info of agents, keyed by agent id.
/// </summary>
public interface IAgentInfoStorageService : IGenericClientInfoStorageService<long>
{
}
