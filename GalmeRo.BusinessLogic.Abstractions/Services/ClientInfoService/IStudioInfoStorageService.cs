namespace GalmeRo.BusinessLogic.Abstractions.Services.ClientInfoService;

/// <summary>
/// Live client info of studios, keyed by studio id.
/// </summary>
public interface IStudioInfoStorageService : IGenericClientInfoStorageService<string>
{
}
