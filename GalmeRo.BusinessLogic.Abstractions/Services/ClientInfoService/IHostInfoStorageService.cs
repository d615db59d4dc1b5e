namespace GalmeRo.BusinessLogic.Abstractions.Services.ClientInfoService;

/// <summary>
/// Live client info of hosts, keyed by host id.
/// </summary>
public interface IHostInfoStorageService : IGenericClientInfoStorageService<long>
{
}
