namespace GalmeRo.BusinessLogic.Abstractions.Services.ClientInfoService;

/// <summary>
/// Live client info of runners, keyed by runner id.
/// </summary>
public interface IRunnerInfoStorageService : IGenericClientInfoStorageService<string>
{
}
