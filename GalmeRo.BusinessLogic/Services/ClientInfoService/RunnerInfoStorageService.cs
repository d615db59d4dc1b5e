using GalmeRo.BusinessLogic.Abstractions.Services.ClientInfoService;

namespace GalmeRo.BusinessLogic.Services.ClientInfoService;

/// <summary>
/// Keeps runner client info in process memory, keyed by a string runner id.
/// </summary>
public sealed class RunnerInfoStorageService() : GenericClientInfoStorageService<string>(), IRunnerInfoStorageService;
